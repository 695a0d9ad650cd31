using UnityEngine;

// Token: 0x0200065C RID: 1628
public class FogForceOnTransition : MonoBehaviour {
	private void Awake() {
		// Curves are built once from ForceStrength, so changing it later has no effect.
		_positiveCurve = new ParticleSystem.MinMaxCurve(ForceStrength);
		_negativeCurve = new ParticleSystem.MinMaxCurve(-ForceStrength);
		_emptyCurve = new ParticleSystem.MinMaxCurve(0f);
		GlobalEvents.Listen("ROOM_SWITCH", this, onTransitionStart);
		GlobalEvents.Listen("POST_ROOM_SWITCH", this, onTransitionEnd);
	}

	// Token: 0x0600310F RID: 12559 RVA: 0x0009EF40 File Offset: 0x0009D140
	private void onTransitionStart(EventNotifier.Event e) {
		// A null offset means this object is in the current room, so no push is applied.
		Vector2? currentRoomOffsetForObject = (Vector2?)RoomLoadingManager.GetRoomOffsetForObject(base.transform);
		if (currentRoomOffsetForObject != null) {
			Vector2? vector = currentRoomOffsetForObject;
			// Each axis pushes fog by the sign of the room offset, and zero gives no push on that
			// axis.
			if (vector.Value.x > 0f)
			{
				ForceField.directionX = this._positiveCurve;
			}
			else if (vector.Value.x < 0f)
			{
				ForceField.directionX = this._negativeCurve;
			}
			else
			{
				ForceField.directionX = this._emptyCurve;
			}
			if (vector.Value.y > 0f)
			{
				ForceField.directionY = this._positiveCurve;
				return;
			}
			if (vector.Value.y < 0f)
			{
				ForceField.directionY = this._negativeCurve;
				return;
			}
			ForceField.directionY = this._emptyCurve;
			return;
		}
		this.setAllEmpty();
	}

	// Token: 0x06003110 RID: 12560 RVA: 0x00033F52 File Offset: 0x00032152
	private void onTransitionEnd(EventNotifier.Event e) {
		// The push only lasts for the transition.
		this.setAllEmpty();
	}

	// Token: 0x06003111 RID: 12561 RVA: 0x00033F5A File Offset: 0x0003215A
	private void setAllEmpty() {
		ForceField.directionX = this._emptyCurve;
		ForceField.directionY = this._emptyCurve;
	}

	// Token: 0x04002C30 RID: 11312
	public ParticleSystemForceField ForceField;

	// Token: 0x04002C31 RID: 11313
	public float ForceStrength = 2f;

	// Token: 0x04002C32 RID: 11314
	private ParticleSystem.MinMaxCurve _positiveCurve;

	// Token: 0x04002C33 RID: 11315
	private ParticleSystem.MinMaxCurve _negativeCurve;

	// Token: 0x04002C34 RID: 11316
	private ParticleSystem.MinMaxCurve _emptyCurve;
}
