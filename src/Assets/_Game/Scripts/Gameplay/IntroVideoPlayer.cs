/*
 * Plays the intro movie and shows a localized welcome screen only on the first launch, recording
 * that in PlayerPrefs; on later launches it hides that screen and loads the "First" scene at once.
 * The continue button's handler and the repeat-launch path share one loading routine.
 */
using UnityEngine;
using UnityEngine.UI;
using IXBERO.Localization;
using UnityEngine.SceneManagement;
using TMPro;

namespace MELROREN
{
	public class IntroVideoPlayer : MonoBehaviour 
	{	
		private const string ShownKey = "Shown";

		[SerializeField]
		private GameObject welcomeScreenRoot;
		[SerializeField]
		private TextMeshProUGUI welcomeText;
		[SerializeField]
		private Button continueButton;

        protected void Start()
        {
                // A missing key reads as 0, so a fresh install takes the first-launch branch; the
                // flag is written to 1 straight after the movie call.
                if (PlayerPrefs.GetInt(ShownKey, 0) <= 0)
                    {
                        Handheld.PlayFullScreenMovie("intro_video.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);                
                        PlayerPrefs.SetInt(ShownKey, 1);                
                        welcomeScreenRoot.SetActive(true);                
                        TextLocalizer.SetOriginalText(welcomeText, SharedKeys.GetWelcomeMessage(), true, true);
                    }
                else
                    {
                        welcomeScreenRoot.SetActive(false);
                        // Reuses the button handler so both paths load the scene the same way.
                        OnContinueClicked();
                    }
        }

        public void OnContinueClicked()
        {
            // Disabling the button first keeps a second press from starting another async load of
            // the same scene.
            continueButton.interactable = false;
            SceneManager.LoadSceneAsync("First");
        }

		
	}

}
