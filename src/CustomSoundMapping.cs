using System.Collections.Generic;
using UnityEngine;

//programmer speical soundMapping asset
//1.For your easy to know activity or minigame: what event mapping what audio
//2.For evey other user: yourself know what the custom script should do

public class CustomSoundMapping : ScriptableObject
{
	/// <summary>
	/// Cached instance, filled on the first access to Map and shared by every caller from then on.
	/// </summary>
	private static CustomSoundMapping _map;

	/// <summary>
	/// Each list is passed whole to SoundManager.PlaySound as the clip names for one cue. These
	/// initializers are only defaults: once the asset is saved, Unity loads the lists from it, so
	/// editing a value here leaves an existing asset unchanged. Field names are the serialized
	/// keys, so renaming a field drops the value stored in the asset.
	/// </summary>
	public List<string> CommonButtonClick = new List<string> () { //Equal to Button.onClick
		"1.01"
	};

	public List<string> BuildingButtonClick = new List<string> () { //Equal to Building button Sound
		"1.02"
	};

	public List<string> CategoryButtonClick = new List<string> () { //Equal to Button.onClick
		"1.18"
	};

	/// <summary>
	/// Cues can share a clip name, as this one does with CommonButtonClick. Each list is separate,
	/// so changing one leaves the other as it is.
	/// </summary>
	public List<string> CategoryItemButtonClick = new List<string> () { //Equal to Building button Sound
		"1.01"
	};

	public List<string> EffectToComplete = new List<string> () { //ScoreBar Complete
		"1.03"
	};

	public List<string> SingleEffectToComplete = new List<string> () { //Equal to Each Complete Sound
		"1.04"
	};

	public List<string> GoldDown = new List<string> () { //Equal to Gold Down Sound
		"1.05"
	};

	public List<string> GoldFly = new List<string> () { //Equal to Gold Fly Sound
		"1.06"
	};

	public List<string> GoldFlyToTarget = new List<string> () { //Equal to Gold Fly to Target Sound
		"1.07"
	};

	public List<string> GiftDown = new List<string> () { //Equal to Gift Box Down Sound
		"1.09"
	};

	public List<string> OpenGift = new List<string> () { //Equal to Open Gift Sound
		"1.10"
	};

	public List<string> ClickStarFlyToMapButton = new List<string> () { //Equal to StarClick receive from Map In Room Sound
		"1.06"
	};

	public List<string> StarFlyToMapButton = new List<string> () { //Equal to Star Fly To Map Sound
		"1.07"
	};

	public List<string> OpenBubble = new List<string> () { //Event in happy room open bubble
		"1.13"
	};

	public List<string> BubbleClick = new List<string> () { //Event in happy room open bubble
		"1.14"
	};

	public List<string> CompleteStarParticle = new List<string> () { //Event sound when complete star view has star particle system
		"1.15"
	};

	public List<string> OpenNextButton = new List<string> () { //Event when Open next button sound
		"1.16"
	};

	public List<string> CoverBgMusic = new List<string> () { //Event sound  play background music when scene is throne(show) video view
		"cheerleaders_dance_off_map_music"
	};

	public List<string> MapBgMusic = new List<string> () { //Event sound  play background music when scene is map room
		"cheerleaders_dance_off_map_music"
	};

	public List<string> RoomBgMusic = new List<string> () { //Event sound  play background music when scene is other rooms
		"cheerleaders_dance_off_activities_music"
	};

	public List<string> CommonScreenShot = new List<string> () { //Event sound  play common screenshot sound
		"1.19"
	};

	public List<string> CommonDressEffect = new List<string> () { //Event sound  play common dress effect
		"1.15"
	};

	public List<string> SpaBrushEffect = new List<string> () { //Event sound  play spa brush effect
		"3.03"
	};

	public List<string> SpaPimpleEffect = new List<string> () { //Event sound  play spa pimple effect
		"3.09"
	};

	public List<string> SpaPimpleSwabEffect = new List<string> () { //Event sound  play spa pimple swab effect
		"3.08"
	};

	public List<string> NosestripOnEffect = new List<string> () { //Event sound  play spa nosestrip on effect
		"3.05"
	};

	public List<string> NosestripOffEffect = new List<string> () { //Event sound  play spa nosestrip off effect
		"3.06"
	};

	public List<string> SpaConclearEffect = new List<string> () { //Event sound  play spa conclear effect
		"3.07"
	};

	public List<string> CoverShootSelectCover = new List<string> () { //Event sound  pplay cover shoot selectcover sound
		"" //becouse it's selectcover is add type for fixed sound no fixed behavior ,so let it empty		
	};

	public List<string> CoverShootParticle = new List<string> () { //Event sound  play cover shoot particle view sound
		"1.15"
	};

	public List<string> SalonShampo = new List<string>(){//Event sound salon shampoo sound
		"3.01"
	};

	public List<string> Bacteria01 = new List<string>(){//Event sound bacteria sound
		"3.06"
	};

	public List<string> Bacteria02 = new List<string>(){//Event sound bacteria sound
		"3.07"
	};

	public List<string> Bacteria03 = new List<string>(){//Event sound bacteria sound
		"3.08"
	};

	public List<string> Bacteria04 = new List<string>(){//Event sound bacteria sound
		"3.09"
	};

	public List<string> EatHamburg = new List<string>(){//Event sound eat hamburg sound
		""
	};

	public List<string> EatCake = new List<string>(){//Event sound eat cake sound
		""
	};

	public List<string> EatSalad = new List<string>(){//Event sound eat salad sound
		""
	};

	public List<string> EatJuice = new List<string>(){//Event sound eat juice sound
		""
	};

	public List<string> EatCoffee = new List<string>(){//Event sound eat coffee sound
		""
	};

	public List<string> Timing = new List<string>(){//timing sound
		"6.01"
	};

	/// <summary>
	/// gymButtonClick and GymButtonClick differ only in case and are serialized as two separate
	/// lists. Editing one does not change the other.
	/// </summary>
	public List<string> gymButtonClick = new List<string>(){//gym button click sound
		"6.02"
	};

	public List<string> CountDown = new List<string>(){//timer sound
		"6.01"
	};

	public List<string> GymButtonClick = new List<string>(){//gym button click sound
		"6.02"
	};

	public List<string> GymPlayDrop = new List<string>(){//gym drop sound
		"6.03"
	};

	public List<string> Injection = new List<string>(){//clinc game selected vaccine sound
		"5.01"
	};

	public List<string> Thermometer = new List<string>(){//clinc game drag object sound
		"5.02"
	};

	public List<string> HeatFly = new List<string> () { //clinic pet fly thermometer num sound
		"5.03"
	};

	public List<string> XMeachinWaining = new List<string> () { //clinic pet is x machine head fly and begin scream sound
		"5.07"
	};

	public List<string> Bone01 = new List<string>(){//death vehicle bone sound
		"5.13"
	};

	public List<string> Bone02 = new List<string>(){//death vehicle bone sound
		"5.14"
	};

	public List<string> Bone03 = new List<string>(){//death vehicle bone sound
		"5.15"
	};

	/// <summary>
	/// These are the gym counterparts of EffectToComplete and SingleEffectToComplete, and they use
	/// different clip names.
	/// </summary>
	public List<string> EffectComplete = new List<string> () { //gym ScoreBar Complete
		"1.07"
	};

	public List<string> SingleComplete = new List<string> () { //gym Equal to Each Complete Sound
		"1.03"
	};

	public List<string> ShowVoteEffect = new List<string> () {
		"8.01_"
	};

	public List<string> ShowEndEffect = new List<string> () {
		"7.07"
	};

	public List<string> ShowScoreEffect = new List<string> () {
		"7.09"
	};

	public List<string> ShowStarEffect = new List<string> () {
		"7.10"
	};

	public List<string> ShowDesignStage = new List<string> () {
		"7.11"
	};

	public List<string> ShowCurtainOpen = new List<string> () {
		"7.12"
	};

	public List<string> ShowBeforeCurtainOpen = new List<string> () {
		"7.13"
	};

	public List<string> ShowCurtainClose = new List<string> () {
		"7.14"
	};

	public List<string> ShowRandomCheer = new List<string> () {
		"Cheer_1"
	};

	public List<string> PimpleNeedle = new List<string> () { //Spa game sound
		"8.03"
	};

	public List<string> PimpleSwab = new List<string> () { //Spa game sound
		"8.04"
	};

	public List<string> Nosestripup = new List<string> () { //Spa game sound
		"8.05"
	};

	public List<string> Nosestripdown = new List<string> () { //Spa game sound
		"8.06"
	};

    public List<string> Cucumber = new List<string>()
    {
        "8.11"
    };

	public List<string> Boo = new List<string>(){
		"miss"
	};

	/// <summary>
	/// Loads the asset lazily on first use. If no asset named CustomSoundMapping sits in a
	/// Resources folder, or it is not of this type, the cast yields null and Map returns null.
	/// Because _map then stays null, the load is tried again on every access.
	/// </summary>
	public static CustomSoundMapping Map {
		get {
			if (_map == null) {
				_map = Resources.Load<ScriptableObject> ("CustomSoundMapping") as CustomSoundMapping;
			}
			return _map;
		}
	}
}
