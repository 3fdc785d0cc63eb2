using UnityEngine;

/// <summary>
/// The brush stroke part of PaintBrushSurface: draws the points of one stroke segment.
/// </summary>
public partial class PaintBrushSurface : MonoBehaviour
{
	#region brush stroke
	/// <summary>
	/// Draws points from lastPos to curPos, spaced m_CurBrushRadius / m_CurMovementTriggerDivider
	/// apart. A live call ignores moves shorter than that spacing, records the segment as a
	/// BrushPaint action (one stroke is one undo step, added at FingerUp) and moves lastPos on. A
	/// replay call only draws: lastPos is the stored action's.
	/// </summary>
	private void RenderBrush(ref Vector2 lastPos, Vector2 curPos, bool bSaveToUndo, bool bLive, int randomSeedOffset)
	{
		float spacing = m_CurBrushRadius / m_CurMovementTriggerDivider;
		if (spacing < 1.0f)
		{
			spacing = 1.0f;
		}
		
		Vector2 delta = curPos - lastPos;
		float distance = delta.magnitude;
		if (bLive && distance < spacing)
		{
			return;
		}
		
		int steps = Mathf.Max(1, (int)(distance / spacing));
		RenderBrushPointStart();
		for (int i = 1; i <= steps; i++)
		{
			Vector2 point = lastPos + delta * ((float)i / (float)steps);
			RenderBrushPoint(point.x, point.y, randomSeedOffset + i);
		}
		RenderBrushPointEnd();
		
		if (bSaveToUndo)
		{
			PaintAction action = new PaintAction();
			action.Type = PaintActionType.BrushPaint;
			action.PaintLastPos = lastPos;
			action.PaintCurPos = curPos;
			m_PaintActions.Add(action);
		}
		
		if (bLive)
		{
			lastPos = curPos;
		}
	}
	#endregion
}
