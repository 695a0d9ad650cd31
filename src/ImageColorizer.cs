using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000276 RID: 630
public class ImageColorizer : MonoBehaviour {
	// Token: 0x06001521 RID: 5409 RVA: 0x00044B0E File Offset: 0x00042D0E
	public void SetDarkColor() {
		this.setColor(this.DarkColor);
	}

	// Token: 0x06001522 RID: 5410 RVA: 0x00044B1C File Offset: 0x00042D1C
	public void SetLightColor() {
		this.setColor(this.LightColor);
	}

	// Token: 0x06001523 RID: 5411 RVA: 0x00044B2A File Offset: 0x00042D2A
	private void setColor(Color c) {
		if (this.MaintainPreviousAlpha) {
			// The image's current alpha is kept so a running fade is not overwritten.
			c.a = this.ImageRef.color.a;
		}
		this.ImageRef.color = c;
	}

	// Token: 0x0400E420 RID: 58400
	public Image ImageRef;

	// Token: 0x0400E421 RID: 58401
	public Color DarkColor = Color.black;

	// Token: 0x0400E422 RID: 58402
	public Color LightColor = Color.white;

	// Token: 0x0400E423 RID: 58403
	public bool MaintainPreviousAlpha = true;
}
