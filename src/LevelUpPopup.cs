/*
 * On the global "levelup" event, pauses under its tag and pushes the level-up screen. When that
 * screen finishes, it resumes and asks GlobalStats to check for another level-up.
 */
using UnityEngine;
using UnityEngine.UI;

//listens for level up event and shows level up screen
public class LevelUpPopup : MonoBehaviour {
	public GameObject ScreenPrefab;

	public const string PAUSE_TAG = "LEVELUP";

	private void Start() {
		GlobalEvents.Listen( "levelup", this, onLevelUp );
	}

	public void SimulateLevelUp() {
		// The event argument is never read by onLevelUp, so null is passed.
		onLevelUp(null);
	}

	//displays levelup screen
	private void onLevelUp( EventNotifier.Event e ) {
		PauseController.UserPause( PAUSE_TAG );

		LevelUpScreen screen = GameHudScreen.Instance.PushScreen( ScreenPrefab.name, ScreenPrefab ) as LevelUpScreen;

		screen.OnFinishedCallback = onLevelUpFinished;

		//show
		screen.Show();
	}

	private void onLevelUpFinished() {
		PauseController.UserResume( PAUSE_TAG );

		if(GlobalStats.globstats != null)
			GlobalStats.globstats.CheckLevelUp();
	}
}
