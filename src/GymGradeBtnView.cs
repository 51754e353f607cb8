/*
 * A grade button for the gym picker: pressing enlarges it by 10% and plays a click, and releasing
 * restores the scale captured in Start. Only the first release while no grade is set counts: it
 * invokes targetEvent, stores this button's grade and dispatches GymSelectGrade for the scene
 * manager. ClosePopup replays a release with null event data, which logs a closed-popup event
 * instead of a selection but still applies this button's grade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

public class GymGradeBtnView : GameView, IPointerDownHandler, IPointerUpHandler
{
	[Inject]
	public GameData gameData { get; set;}

	[Inject]
	public SoundManager soundManager { get; set;}

	private Vector3 scale;

	public UnityEngine.Events.UnityEvent targetEvent;

	public GYMGrade grade = GYMGrade.None;

	protected override void Start() {
		base.Start();

		scale = this.transform.localScale;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		this.transform.localScale = scale * 1.1f;
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		this.transform.localScale = scale;
		if(gameData.GymCrtGrade == GYMGrade.None){
			targetEvent.Invoke();
			gameData.GymCrtGrade = grade;
			TallenorSignals.GymSelectGrade.Dispatch();

			if (eventData == null)
			{
				GamePluginManager.Instance.LogEvent("Gym_choose_difficulty_PopUp_Closed");
			}
			else
			{
				switch (grade)
				{
				case GYMGrade.Easy:
					GamePluginManager.Instance.LogEvent("Gym_choose_difficulty_PopUp_selected", "Difficulty", "Easy");
					break;

				case GYMGrade.Normal:
					GamePluginManager.Instance.LogEvent("Gym_choose_difficulty_PopUp_selected", "Difficulty", "Medium");
					break;

				case GYMGrade.Hard:
					GamePluginManager.Instance.LogEvent("Gym_choose_difficulty_PopUp_selected", "Difficulty", "Hard");
					break;

				default:
					break;
				};
			}

		}
	}

	public void ClosePopup() {
		OnPointerUp(null);
	}
}
