using UnityEngine;
using UnityEngine.UI;
using TabTale;

/// <summary>
///   Fills in the texts of an alert view and places its buttons:
///		one button is centered, two buttons are set apart by buttonOffsetX.
/// </summary>
public class GameUIAlertViewContentAdjuster : MonoBehaviour {

	public Text				title;
	public Text				message;
	public Text				buttonOne;
	public Text 			buttonTwo;

	public float			buttonOffsetX = 112;
	public void UpdateContent(string pTitle, string pMessage, string pButtonOne, string pButtonTwo)
	{
		title.text = pTitle;
		message.text = pMessage;

		buttonOne.text = pButtonOne;
		Transform buttonOneTransform = buttonOne.transform.parent;
		Transform buttonTwoTransform = buttonTwo.transform.parent;

		// A null or empty second label hides the second button and centers the first.
		if (string.IsNullOrEmpty (pButtonTwo)) {
			buttonTwoTransform.gameObject.SetActive(false);
			Vector3 buttonOnePosition = buttonOneTransform.localPosition;
			buttonOnePosition.x = 0;
			buttonOneTransform.localPosition = buttonOnePosition;
		} else {
			buttonTwo.text = pButtonTwo;
			Vector3 buttonOnePosition = buttonOneTransform.localPosition;
			// Example: with the default offset of 112, the buttons sit at x -112 and 112, and y
			// and z stay as they were.
			buttonOnePosition.x = -buttonOffsetX;
			buttonOneTransform.localPosition = buttonOnePosition;
			buttonOnePosition.x = buttonOffsetX;
			buttonTwoTransform.localPosition = buttonOnePosition;
		}


	}
}
