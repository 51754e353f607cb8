/*
 * Maps each GameSceneID to the scene-name string used for it and back again. GetSceneID reverses
 * the mapping by passing every enum value through GetSceneName, so editing the switch changes both
 * directions.
 */
using System;

public static class GameSceneIDExtensions
{
	public static string GetSceneName(this GameSceneID ID)
	{
		switch (ID) {
		case GameSceneID.CoverPage:
			return "CoverPage";
		case GameSceneID.Map:
			return "Map";
		case GameSceneID.Dress:
			// The name differs from the enum member: Dress gives "Dressup", so
			// GetSceneID("Dressup") returns Dress while GetSceneID("Dress") returns None.
			return "Dressup";
		case GameSceneID.Photo:
			return "Photo";
		case GameSceneID.Contest:
			return "Contest";
		case GameSceneID.Painting:
			return "Painting";
		case GameSceneID.Party:
			return "Party";
		case GameSceneID.BirthdayCake:
			return "BirthdayCake";
		case GameSceneID.CupCake:
			return "CupCake";
		case GameSceneID.WeddingCake:
			return "WeddingCake";
		case GameSceneID.Drinks:
			return "Drinks";
		case GameSceneID.PaintGame:
			return "PaintGame";
		case GameSceneID.Show:
			return "Show";
		case GameSceneID.Clinic:
			return "Clinic";
		case GameSceneID.Nail:
			return "Nail";
		case GameSceneID.Shaping:
			return "Shaping";
		case GameSceneID.Gym:
			return "Gym";
		case GameSceneID.Spa:
			return "Spa";
		case GameSceneID.MakeUp:
			return "MakeUp";
		case GameSceneID.HairSalon:
			return "HairSalon";
		case GameSceneID.CoverShoot:
			return "CoverShoot";
		// Any ID without a case yields the literal text "null", not a null reference.
		default:
			return "null";
		}
	}

	public static GameSceneID GetSceneID(string sceneName)
	{
		// Linear search over all enum values in declaration order, using exact, case-sensitive
		// string equality; the first match wins.
		foreach (GameSceneID sceneId in Enum.GetValues(typeof(GameSceneID))) {
			if (GetSceneName(sceneId) == sceneName) {
				return sceneId;
			}
		}
		// No match, including a null or empty sceneName, returns None.
		return GameSceneID.None;
	}
}
