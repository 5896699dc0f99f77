/*
 * Tests for the EvmeTo helpers: an Actor that runs queued actions on its transform frame by frame,
 * the interpolation curves, a bitmap-font label that lays glyphs out as children, and Bezier path
 * sequences stepped by a fixed time. The scene tests reset the Host and advance time with
 * Host.Frame. They read results back through the stub's two-decimal ToString.
 */
using System.Collections.Generic;
using EvmeTo;
using UnityEngine;
using Xunit;

public class EvmeToTests
{
    [Fact]
    public void ActorRunsMovesTurnsScalesSequencesParallelsRepeats()
    {
        Host.Reset();
        var go = new GameObject("a");
        var actor = go.AddComponent<Actor>();
        Host.Frame(0);
        go.transform.localEulerAngles = new Vector3(0, 0, 30);
        int calls = 0;
        // The repeat runs its runnable once per frame, so calls reaches 2 on the second frame and
        // stays there.
        actor.addAction(new ActionRepeat(2, new ActionRunnable(() => calls++)));
        actor.addAction(new ActionParallel(new ActionRotateTo(90, 0.5f, Interpolation.pow2), new ActionScaleTo(2, 3, 0.25f)));
        actor.addAction(new ActionSequence(new ActionMoveBy(2, 1, 0.5f, Interpolation.swingOut), new ActionMoveTo(5, -3, 0.5f)));
        Host.Frame(0.25f);
        Assert.Equal("(2.00, 3.00, 1.00)", go.transform.localScale.ToString());
        Assert.Equal(1, calls);
        // Halfway through the half-second pow2 turn from 30 to 90 the angle is 60, so pow2 gives
        // 0.5 at its midpoint. ScaleTo finishes in one quarter-second frame and leaves z at 1.
        Assert.Equal(60, go.transform.localEulerAngles.z, 0.01f);
        Host.Frame(0.25f);
        Assert.Equal(2, calls);
        Assert.Equal(90, go.transform.localEulerAngles.z, 0.01f);
        // MoveBy (2,1) from the origin ends after two frames. MoveTo then runs from (2,1) to
        // (5,-3), reaching (3.5,-1) halfway and (5,-3) one frame later.
        Assert.Equal("(2.00, 1.00, 0.00)", go.transform.localPosition.ToString());
        Host.Frame(0.25f);
        Assert.Equal("(3.50, -1.00, 0.00)", go.transform.localPosition.ToString());
        Host.Frame(0.25f);
        Assert.Equal("(5.00, -3.00, 0.00)", go.transform.localPosition.ToString());
        // Finished actions are removed, so the counter is 0 and the next frame calls nothing more.
        Assert.Equal(0, actor.getActionCounter());
        Host.Frame(0.25f);
        Assert.Equal(2, calls);
        var later = new ActionSequence(new ActionRunnable(() => calls++));
        actor.addAction(later);
        // An action appended to a sequence after the sequence joined the actor still runs.
        later.AddActions(new ActionMoveTo(1, 1, 0.25f));
        Host.Frame(0.25f);
        Host.Frame(0.25f);
        Assert.Equal("(1.00, 1.00, 0.00)", go.transform.localPosition.ToString());
    }

    [Fact]
    public void EveryInterpolationRunsFromZeroToOne()
    {
        foreach (Interpolation i in System.Enum.GetValues(typeof(Interpolation)))
        {
            // linear has no process object; every other curve must give 0 at 0 and 1 at 1, within
            // 0.001.
            var p = InterpolationProcess.createInterpolation(i);
            if (i == Interpolation.linear)
            {
                Assert.Null(p);
                continue;
            }
            Assert.True(Mathf.Abs(p.apply(0f)) < 1e-3f, i + " at 0: " + p.apply(0f));
            Assert.True(Mathf.Abs(p.apply(1f) - 1) < 1e-3f, i + " at 1: " + p.apply(1f));
        }
    }

    /// <summary>
    /// Lists the child glyphs in child order, each by name followed by its local position.
    /// </summary>
    private static string Glyphs(GameObject go)
    {
        var s = "";
        for (int i = 0; i < go.transform.childCount; i++)
        {
            var t = go.transform.GetChild(i);
            s += t.name + t.localPosition + " ";
        }
        return s;
    }

    [Fact]
    public void LabelLaysGlyphsByAdvanceKerningScaleAlignment()
    {
        Host.Reset();
        var go = new GameObject("l");
        var label = go.AddComponent<LabelGui>();
        label.textureFont = Resources.Load<Texture2D>("font");
        label.textAsset = Resources.Load<TextAsset>("font");
        label.scale = new Vector2(0.5f, 0.5f);
        label.kerning = 2;
        label.text = "1 a2:m";
        label.Build();
        Host.Frame(0);
        // The six characters make four glyph children; the space and the 'a' add none.
        Assert.Equal("1(0.00, 0.08, 0.00) 2(0.20, 0.08, 0.00) :(0.33, 0.08, 0.00) m(0.40, 0.08, 0.00) ", Glyphs(go));
        label.setAlignment(TextAlignment.Right);
        label.Build();
        Host.Frame(0);
        // Right alignment moves every glyph 0.54 left and keeps their spacing.
        Assert.Equal("1(-0.54, 0.08, 0.00) 2(-0.34, 0.08, 0.00) :(-0.21, 0.08, 0.00) m(-0.14, 0.08, 0.00) ", Glyphs(go));
        label.setAlignment(TextAlignment.Center);
        label.setText("9$");
        label.setScale(1, 2);
        label.Build();
        Host.Frame(0);
        // A y scale of 2 instead of 0.5 puts the glyphs at y 0.32, four times 0.08.
        Assert.Equal("9(-0.25, 0.32, 0.00) $(0.01, 0.32, 0.00) ", Glyphs(go));
    }

    [Fact]
    public void BezierSequenceLoopsWaitsReachesEndAndRuns()
    {
        int ran = 0;
        var end = new Vector2(4, 0);
        // At t = 0.5 the curve gives 0.25·(0,0) + 0.5·(1,2) + 0.25·(4,0) = (1.5, 1), a quadratic
        // Bezier.
        var path = new BezierSequence(
            new Bezier(1, 1, false, Vector2.zero, new Vector2(1, 2), end),
            new BezierDelay(end, 0.5f),
            new BezierRunnable(end, () => ran++));
        var seen = new List<string>();
        for (int i = 0; i < 20 && !path.getFinish(); i++)
            seen.Add(path.action(0.25f).ToString());
        Assert.Equal("(1.50, 1.00)", seen[1]);
        // Step 4 gives (0,0): the first pass starts over instead of reaching the end. Step 8 ends
        // the second pass at (4,0).
        Assert.Equal("(0.00, 0.00)", seen[3]);
        Assert.Equal("(1.50, 1.00)", seen[5]);
        Assert.Equal("(4.00, 0.00)", seen[7]);
        Assert.Equal("(4.00, 0.00)", seen[seen.Count - 1]);
        Assert.Equal(14, seen.Count);
        Assert.Equal(1, ran);
        var limited = new BezierSequence(new Bezier(1, 0, true, Vector2.zero, end));
        for (int i = 0; i < 20 && !limited.getFinish(); i++)
            limited.action(0.25f);
        // The curve built with true finishes within 20 steps, and action still returns its end
        // point afterwards.
        Assert.True(limited.getFinish());
        Assert.Equal("(4.00, 0.00)", limited.action(0.25f).ToString());
    }
}
