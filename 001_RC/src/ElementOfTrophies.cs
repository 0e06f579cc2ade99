/*
 * Displays one trophy task row: task text colored by completion, a completion icon shown only when
 * complete, and a measured height the list uses to stack rows. SetContent sets the state and text,
 * measures the text, then moves the text and icon to fit.
 */
using UnityEngine;
using DG.Tweening;

public class ElementOfTrophies : MonoBehaviour {

	[SerializeField]
	tk2dTextMesh taskText;
	[SerializeField]
	tk2dBaseSprite complateIcon;
	[SerializeField]
	Color taskIsNotCompletedColor;
	[SerializeField]
	Color taskIsCompletedColor;

	bool isCompletedCache;

	public bool IsCompleted{
		get{
			return isCompletedCache;
		}
		set{
			isCompletedCache = value;
			if(isCompletedCache){
				taskText.color = taskIsCompletedColor;
				complateIcon.gameObject.SetActive(true);
			}
			else{
				taskText.color = taskIsNotCompletedColor;
				complateIcon.gameObject.SetActive(false);
			}
		}
	}

	float heightOfText;
	public float HeightOfText{
		get{
			return heightOfText;
		}
	}

	public void SetContent(bool isCompleted, string text){
		IsCompleted = isCompleted;
		taskText.text = text;

		float oneLineHeight = taskText.GetEstimatedMeshBoundsForString("A").size.y;
		float twoLineHeight = taskText.GetEstimatedMeshBoundsForString("A\nB").size.y;
		float textHeight = taskText.GetEstimatedMeshBoundsForString(taskText.text).size.y;
		// Rows are never shorter than two lines. Text under two lines is raised by one line
		// height. For example, a one-line task sits at y = oneLineHeight, and the icon is centered
		// at half the two-line height.
		heightOfText = Mathf.Max(textHeight, twoLineHeight);

		Vector3 completeIconPosition = complateIcon.transform.localPosition;
		Vector3 textPosition = taskText.transform.localPosition;
		textPosition.y = textHeight < twoLineHeight?oneLineHeight:0;
		completeIconPosition.y = heightOfText/2;

		complateIcon.transform.localPosition = completeIconPosition;
		taskText.transform.localPosition = textPosition;

		gameObject.transform.localScale = new Vector3(1,1,1);
		gameObject.SetActive(true);
	}

}
