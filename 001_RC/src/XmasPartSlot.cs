/*
 * Shows one collectible slot either as collected or as still needed, with a count of missing items
 * when more than one is missing.
 */
using UnityEngine;

public class XmasPartSlot : MonoBehaviour
{
	public enum SlotType
	{
		Part = 1,
		Equipments
	}

	[SerializeField]
	public GameObject backgroundNormal;

	[SerializeField]
	public GameObject backgroundCollected;

	[SerializeField]
	public GameObject iconCollected;

	[SerializeField]
	public tk2dTextMesh numberOfPart;

	[SerializeField]
	public SlotType type;

	[SerializeField]
	public int id;

	[SerializeField]
	public bool isRare;

	[SerializeField]
	public bool isUseful;

	[SerializeField]
	public int count = 1;

	[HideInInspector]
	public int countOfUserParts;

	public void UpdateView()
	{
		// All four elements are hidden first, so only the parts of the chosen state end up shown.
		backgroundCollected.SetActive(false);
		iconCollected.SetActive(false);
		backgroundNormal.SetActive(false);
		numberOfPart.gameObject.SetActive(false);
		// num is how many are still missing; zero or fewer shows the collected state.
		int num = count - countOfUserParts;
		if (num <= 0)
		{
			backgroundCollected.SetActive(true);
			iconCollected.SetActive(true);
		}
		else
		{
			backgroundNormal.SetActive(true);
			// For example, with count 3 and one part owned the slot shows 2; with two owned it
			// shows only the normal background and no number.
			if (num > 1)
			{
				numberOfPart.gameObject.SetActive(true);
				numberOfPart.text = num.ToString();
			}
			else
			{
				numberOfPart.gameObject.SetActive(false);
			}
		}
	}
}
