/*
 * Edits the character's name in a text field. It fills the field with the current name, saves each
 * non-empty change and announces it, and shows a separate text only while the field is empty.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class TextEditView : GameView 
{
	public Text targetEditText;
	public Text targetText;

	[Inject]
	public GameData gameData{ get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel {get; set;}

	protected override void Start()
	{
		base.Start ();

		var input = targetEditText.GetComponent<InputField> ();
		if (input == null) {
			return;
		}
		input.text = gameData.curCharacterName;
		// The placeholder is switched off and detached, so the separate targetText takes its role.
		input.placeholder.enabled = false;
		input.placeholder = null;
	}

	public void ProcessTextChangeEvent()
	{
		string targetStr = targetEditText == null ? string.Empty : targetEditText.text;
		// Empty input is ignored, which keeps the previous stored name.
		if (!string.IsNullOrEmpty (targetStr)) {
			gameData.curCharacterName = targetStr;
			recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);
			// The home scene updates its name label and pending name from this signal.
			TallenorSignals.TallenorCharacterNameChangeSingal.Dispatch ();
		}
	}

	private void Update()
	{
		if (targetEditText.text.IsNullOrEmpty()) {
			targetText.enabled = true;
		} else {
			targetText.enabled = false;
		}
	}
}
