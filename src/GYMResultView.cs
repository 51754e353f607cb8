/*
 * Shows the gym results from gameData and routes its two buttons by name: the yes button loads the
 * Clinic scene and the home button loads the Map scene.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class GYMResultView : GameView
{
    public Text txtTime;
    public Text txtScore;
    public Text txtCal;


    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }

    void Start()
    {
        // txtTime shows GYMMaxCombooNum and txtCal shows GYMPerfectNum. The values are read once,
        // when the view starts.
        txtTime.text = gameData.GYMMaxCombooNum.ToString();
        txtScore.text = gameData.GYMScoreNum.ToString();
        txtCal.text = gameData.GYMPerfectNum.ToString();
    }
    protected override void OnRegister()
    {
        base.OnRegister();
        // The listener is added on register and removed on unregister, so button names are handled
        // only while the view is registered.
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(btnNameHandler);
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(btnNameHandler);
    }

    private void btnNameHandler(string btnname)
    {
        if (btnname.Equals("GYMResultYesBtn"))
        {
            loadLevelSignal.Dispatch(GameSceneID.Clinic);
        }
        else if (btnname.Equals("GYMResultHomeBtn"))
        {
            loadLevelSignal.Dispatch(GameSceneID.Map);
        }
    }

}
