public class AnimationPresets : UnityEngine.MonoBehaviour
{
	[UnityEngine.HeaderAttribute("Pulse animation")]
	[UnityEngine.SerializeField]
	private UnityEngine.AnimationCurve pulseAnimationCurve;
	
	[UnityEngine.HeaderAttribute("Hide animation")]
	[UnityEngine.SerializeField]
	private UnityEngine.AnimationCurve hideAnimationCurve;
	
	[UnityEngine.HeaderAttribute("Show animation")]
	[UnityEngine.SerializeField]
	private UnityEngine.AnimationCurve showAnimationCurve;
	
	[UnityEngine.SerializeField]
	private float pulseAnimAmplitude = 0.1f;
	
	[UnityEngine.SerializeField]
	private float pulseAnimDuration = 1f;
	
	[UnityEngine.SerializeField]
	private float hideAnimDuration = 0.3f;
	
	[UnityEngine.SerializeField]
	private float showAnimDuration = 0.3f;
	
	public const string ScreenPlayAnimation = "ScreenPlayAnimation";
	
	private static AnimationPresets instanceCache;
	
	/// <summary>
	/// <para>Run pulse animation with provided <see cref="T:UnityEngine.Transform" />. If you provided <see cref="T:DG.Tweening.Tween" />, kill it and rerun new animation.</para>
	/// </summary>
	/// <param name="transform">
	/// <paramref name="transform">Transform</paramref> that will be scaled.</param>
	/// <param name="tween">Previous <see cref="T:DG.Tweening.Tween" />. If provided, <paramref name="tween">this</paramref> animation will be killed and rerun with new <see cref="T:UnityEngine.Transform" />. Optional, default value is <c>null</c>.</param>
	/// <param name="onComplete">Optional, default value is <c>null</c>.</param>
	/// <returns>New <see cref="T:DG.Tweening.Tween" /> animation. You should store this variable for rerun animation with new <see cref="T:UnityEngine.Transform" />.</returns>
	public DG.Tweening.Tween Pulse(UnityEngine.Transform transform, DG.Tweening.Tween tween = null, DG.Tweening.TweenCallback onComplete = null)
	{
		if (tween != null)
			DG.Tweening.TweenExtensions.Kill(tween, false);
		// The scale is reset to one so the pulse always peaks at 1 + amplitude. For example, 0.1
		// gives a peak of 1.1, even if an earlier tween left the object mid-scale.
		transform.localScale = UnityEngine.Vector3.one;
		// SetLoops(-1) repeats the pulse until the returned tween is killed.
		return ((DG.Tweening.Tween)(object)DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetLoops<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOScale(transform, 1f + this.pulseAnimAmplitude, this.pulseAnimDuration), this.pulseAnimationCurve), -1), onComplete));
	}
	
	/// <summary>
	/// <para>Run hide animation with provided <see cref="T:UnityEngine.Transform" />. If you provided <see cref="T:DG.Tweening.Tween" />, kill it and rerun new animation.</para>
	/// </summary>
	/// <param name="transform">
	/// <paramref name="transform">Transform</paramref> that will be hided.</param>
	/// <param name="tween">Previous <see cref="T:DG.Tweening.Tween" />. If provided, <paramref name="tween">this</paramref> animation will be killed and rerun with new <see cref="T:UnityEngine.Transform" />. Optional, default value is <c>null</c>.</param>
	/// <param name="onComplete">Optional, default value is <c>null</c>.</param>
	/// <returns>New <see cref="T:DG.Tweening.Tween" /> animation. You should store this variable for rerun animation with new <see cref="T:UnityEngine.Transform" />.</returns>
	public DG.Tweening.Tween Hide(UnityEngine.Transform transform, DG.Tweening.Tween tween = null, DG.Tweening.TweenCallback onComplete = null)
	{
		if (tween != null)
			DG.Tweening.TweenExtensions.Kill(tween, false);
		return ((DG.Tweening.Tween)(object)DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOScale(transform, 0f, this.hideAnimDuration), this.hideAnimationCurve), () => 
		{
			// The object is deactivated only after the scale reaches zero. The caller's onComplete
			// runs after that, so it sees the object already inactive.
			transform.gameObject.SetActive(false);
			if (onComplete != null)
				onComplete();
		}));
	}
	
	/// <summary>
	/// <para>Run show animation with provided <see cref="T:UnityEngine.Transform" />. If you provided <see cref="T:DG.Tweening.Tween" />, kill it and rerun new animation.</para>
	/// </summary>
	/// <param name="transform">
	/// <paramref name="transform">Transform</paramref> that will be showed.</param>
	/// <param name="tween">Previous <see cref="T:DG.Tweening.Tween" />. If provided, <paramref name="tween">this</paramref> animation will be killed and rerun with new <see cref="T:UnityEngine.Transform" />. Optional, default value is <c>null</c>.</param>
	/// <param name="onComplete">Optional, default value is <c>null</c>.</param>
	/// <returns>New <see cref="T:DG.Tweening.Tween" /> animation. You should store this variable for rerun animation with new <see cref="T:UnityEngine.Transform" />.</returns>
	public DG.Tweening.Tween Show(UnityEngine.Transform transform, DG.Tweening.Tween tween = null, DG.Tweening.TweenCallback onComplete = null)
	{
		// Kill(false) stops the old tween without completing it. A pending Hide callback therefore
		// never runs, and cannot deactivate the object after this show starts.
		if (tween != null)
			DG.Tweening.TweenExtensions.Kill(tween, false);
		// The object is activated first so the scale-up is visible. Scale is forced to zero so the
		// tween always runs from 0 to 1, whatever state the object was left in.
		transform.gameObject.SetActive(true);
		transform.localScale = UnityEngine.Vector3.zero;
		return ((DG.Tweening.Tween)(object)DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOScale(transform, 1f, this.showAnimDuration), this.showAnimationCurve), onComplete));
	}
	
	public static AnimationPresets Instance
	{
		get
		{
			return AnimationPresets.instanceCache;
		}
	}
	
	private void Awake()
	{
		// The first instance is kept across scene loads. Any later copy destroys its whole
		// GameObject, including other components on it.
		if (AnimationPresets.instanceCache == null)
		{
			AnimationPresets.instanceCache = this;
			UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
			return;
		}
		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	public AnimationPresets()
	{
	}
	
	public static System.Collections.IEnumerator ShowWithZoom(UnityEngine.Transform transform, float duration = 0.2f)
	{
		transform.gameObject.SetActive(true);
		// From() treats 0 as the start value and the current scale as the end value. Always tween
		// to the object's present size.
		DG.Tweening.TweenSettingsExtensions.From<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOScale(transform, 0f, duration), DG.Tweening.Ease.Linear));
		// This waits the same number of seconds as the tween, so a caller that yields on this
		// coroutine resumes once the animation ends.
		yield return new UnityEngine.WaitForSeconds(duration);
	}
	
	public static System.Collections.IEnumerator ShowWithFade(tk2dBaseSprite sprite, float duration = 0.2f)
	{
		sprite.gameObject.SetActive(true);
		DG.Tweening.TweenSettingsExtensions.From<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensionsTk2d.DOFade(sprite, 0f, duration), DG.Tweening.Ease.Linear));
		yield return new UnityEngine.WaitForSeconds(duration);
	}
	
	public static System.Collections.IEnumerator ShowWithFade(tk2dTextMesh sprite, float duration = 0.2f)
	{
		sprite.gameObject.SetActive(true);
		DG.Tweening.TweenSettingsExtensions.From<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensionsTk2d.DOFade(sprite, 0f, duration), DG.Tweening.Ease.Linear));
		yield return new UnityEngine.WaitForSeconds(duration);
	}
	
	public static System.Collections.IEnumerator ShowMoveX(UnityEngine.Transform transform, float fromX, float duration = 0.2f)
	{
		transform.gameObject.SetActive(true);
		// fromX is a local-space start position. The object slides from it back to its current
		// local x.
		DG.Tweening.TweenSettingsExtensions.From<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOLocalMoveX(transform, fromX, duration, false), DG.Tweening.Ease.Linear));
		yield return new UnityEngine.WaitForSeconds(duration);
	}
	
	public static System.Collections.IEnumerator HideWithZoom(UnityEngine.Transform transform, float duration = 0.2f)
	{
		// The original scale is saved so it can be restored after hiding. Without that the object
		// would stay at zero, and a later From-based show would tween from zero to zero.
		UnityEngine.Vector3 oldScale = transform.localScale;
		DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOScale(transform, 0f, duration), DG.Tweening.Ease.Linear);
		yield return new UnityEngine.WaitForSeconds(duration);
		transform.gameObject.SetActive(false);
		// The scale is restored only after the object is deactivated, so the jump back to full
		// size is never seen.
		transform.localScale = oldScale;
	}
	
}
