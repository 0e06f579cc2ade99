/*
 * Forwards a tk2dUIItem's down, up and click events to UnityEvents set in the inspector, and stays
 * subscribed only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class CustomizerAction : MonoBehaviour {
	[SerializeField]
	private UnityEvent onDown;
	[SerializeField]
	private UnityEvent onUp;
	[SerializeField]
	private UnityEvent onClick;

	private tk2dUIItem item;

	/// <summary>
	/// Fetching the item in Awake means it is set before the first OnEnable subscribes.
	/// </summary>
	void Awake () {
		item = GetComponent<tk2dUIItem>();	
	}

	void OnEnable () {
		item.OnDown += onDown.Invoke;
		item.OnUp += onUp.Invoke;
		item.OnClick += onClick.Invoke;
	}

	void OnDisable () {
		item.OnDown -= onDown.Invoke;
		item.OnUp -= onUp.Invoke;
		item.OnClick -= onClick.Invoke;
	}
}
