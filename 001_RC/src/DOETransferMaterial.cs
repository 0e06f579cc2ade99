/*
 * Scrolls the texture offset of this renderer's material toward offset over duration seconds. By
 * default it loops forever, back and forth, while the component stays enabled.
 */
using UnityEngine;

using DG.Tweening;

public class DOETransferMaterial : MonoBehaviour
{
	[SerializeField]
	private Vector2 offset;
	[SerializeField]
	private float duration = 3;
	[SerializeField]
	private AnimationCurve easeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	[SerializeField]
	private Ease easeType;
	
	[SerializeField]
	private LoopType loopType = LoopType.Yoyo;
	[SerializeField]
	private int loops =-1;
	
	Renderer render;
	
	Tween tweenCache;
	
	Tween tween
	{ get {
			return tweenCache; }
		set {
			DOEAnimation.SetTween(ref tweenCache, value);
		}
	}
	
	public Vector2 output;

	// Unity method block ///////////////////////////////
	
	void OnEnable()
	{
		render = GetComponent<Renderer>();
		// render.material gives this renderer its own material instance; the custom ease uses
		// easeCurve, and any other value uses the named ease.
		tween = render.material.DOOffset(offset, duration).SetLoops(loops, loopType);
		if(easeType == DG.Tweening.Ease.INTERNAL_Custom)
			tween.SetEase(easeCurve);
		else
			tween.SetEase(easeType);
	}
	
	void OnDisable()
	{
		// Clearing goes through DOEAnimation.SetTween, like every assignment to tween.
		tween = null;
	}
}
