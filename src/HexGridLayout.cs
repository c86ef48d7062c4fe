/*
 * Offset of cell (i, j): x = 1.5·i·scale, z = 1.732·j·scale, plus 0.866·scale for odd i, then
 * rotated.
 */
using NetworkedCombatEngine.Common;
using MessageBrockerSystem;
using UnityEngine;

public class HexGridLayout : GridLayout {
	public override Vector3 GetOffset(int i, int j, float angle, float scale) {
		float oddColumnShift = i % 2 != 0 ? 0.866F * scale : 0;
		Vector3 offset = new Vector3((i*1.5F) * scale, 0, ((j*1.732F) * scale) + oddColumnShift);
		return GridHelper.rotatePoint(offset, angle);
	}
}
