/*
 * Plays a list of BezierAction curves one after another: each action call advances the current
 * curve and returns its position, then moves to the next curve once the current one reports it has
 * finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace EvmeTo
{
	public class BezierSequence
	{
		private List<BezierAction> m_beziers;
		private BezierAction bezier;
		private int current;
		private bool isFinish;
		private Vector2 position;

		public BezierSequence ()
		{
			m_beziers = new List<BezierAction> ();
			copyBeziers = new List<BezierAction> ();
		}
		
		public BezierSequence (params BezierAction[] beziers)
		{
			m_beziers = new List<BezierAction> ();
			copyBeziers = new List<BezierAction> ();
			for (int i = 0; i < beziers.Length; ++i) {
				m_beziers.Add (beziers [i]);	
			}
			// Indexing element zero throws if no curves are given; Push and Reset have the same
			// need for at least one curve.
			bezier = m_beziers [0];
		}

		public void Push (params BezierAction[] beziers)
		{
			for (int i = 0; i < beziers.Length; ++i) {
				m_beziers.Add (beziers [i]);	
			}
			bezier = m_beziers [0];
		}
		List<BezierAction> copyBeziers;
		public void MakeCopy ()
		{
			for (int i = 0; i < m_beziers.Count; ++i) {
				copyBeziers.Add (m_beziers [i]);	
			}
		}
		
		public void Reset ()
		{
			for (int i = 0; i < m_beziers.Count; ++i) {
				m_beziers [i].reset ();
			}
			bezier = m_beziers [0];
			current = 0;
			isFinish = false;
		}
		
		public void Clear ()
		{
			m_beziers.Clear ();
			isFinish = false;
			current = 0;
		}
		
		public int Size ()
		{
			return m_beziers.Count;
		}

		public Vector2 action (float delta)
		{
			// On the frame a curve finishes, the index moves on but the new curve is not sampled,
			// so the last position repeats once; with two curves, current reaching 2 sets
			// isFinish.
			if (!isFinish) {
				if (bezier.getFinish ()) {
					current++;
					if (current >= m_beziers.Count)
						isFinish = true;
					else
						bezier = m_beziers [current];
				} else {
					position = bezier.bezier (delta);
				}
			}
			return position;
		}
		
		public bool getFinish ()
		{
			return isFinish;
		}

	}
}
