/*
 * Shows a tutorial screen that alternates two sprites, with an arrow on one of them, and waits for
 * the controller to be held near level before it starts or resumes the game. OnEnable resets the
 * state and starts the animation coroutine, Update polls the controller's steer value every frame,
 * and OnDisable stops the coroutines and any iTween animation on this object. A delayResume flag,
 * set while steering is disabled, makes the next resume wait 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TutorialController : MonoBehaviour
{
    [SerializeField] Image tutorialImage;
    [SerializeField] Image tutorialArrowImage;
    [SerializeField] Text text;
    [SerializeField] Sprite tutorial1Sprite;
    [SerializeField] Sprite tutorial2Sprite;

    /// <summary>
    /// Latches true on the first level reading, so start or resume fires once per enable.
    /// </summary>
    bool isControllerWithinAngle;
    Sprite currentSprite;
    bool continueCouroutine = true;
    /// <summary>
    /// The steer value must lie within -0.6 to 0.6 inclusive: 0.4 passes, 0.7 does not.
    /// </summary>
    float tiltThreshold = 0.6f;
    float width, height;

    bool delayResume = false;

    void OnEnable()
    {
        continueCouroutine = true;
        isControllerWithinAngle = false;
        // Starting from tutorial2Sprite makes the first loop pass switch to tutorial1Sprite and
        // show the arrow.
        currentSprite = tutorial2Sprite;
        text.text = LocalizedText.GetLocalized("When Ready");
        StartCoroutine(OnAnimateTutorialSprites(0f, 1.5f));
    }

    private void UpdateImageSprite(float newValue)
    {
        // Scales both axes by newValue relative to width and height, so 0.5 halves each.
        tutorialImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * newValue);
        tutorialImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height * newValue);
        
    }

    void OnDisable()
    {
        continueCouroutine = false;
        StopAllCoroutines();
        iTween.Stop(gameObject);
    }

    void Update()
    {
        if(GvrMainControllerModel.DisableSteering)
        {
            delayResume = true;
            return;
        }

        if (GvrMainControllerModel.SteerValueWithZ() >= -tiltThreshold && GvrMainControllerModel.SteerValueWithZ() <= tiltThreshold && !isControllerWithinAngle)
        {
            isControllerWithinAngle = true;
            if (GameManager.Instance.State == GameManager.GameState.Paused)
            {
                // delayResume is true only if steering was disabled on the previous frame.
                if(delayResume)
                {
                    Debug.Log("Delay");
                    StartCoroutine(OnResumeGame());
                }else
                {
                    Debug.Log("No Delay");
                    GameManager.Instance.ResumeGame();
                }
            }
            else
            {
                // Records that the tutorial was shown before starting a new game.
                PlayerPrefs.SetString("ShowTutorial", "1");
                PlayerPrefs.Save();
                GameManager.Instance.OnStartGamePressed(false);
            }
        }
        // Cleared on every frame where steering is enabled, so the delay applies only when the
        // controller is already level on the first such frame.
        delayResume = false;
    }
    
    // Add delay for when ready is selected in either hand mode.
    IEnumerator OnResumeGame()
    {
        yield return new WaitForSeconds(1.5f);
        GameManager.Instance.ResumeGame();

    }

    // Animate the double tap.
    IEnumerator OnAnimateTutorialSprites(float time, float repeatTime)
    {
        yield return new WaitForSeconds(time);
        while (continueCouroutine)
        {
            // The arrow is hidden each cycle and shown again only alongside tutorial1Sprite.
            tutorialArrowImage.gameObject.SetActive(false);
            if (currentSprite == tutorial1Sprite)
            {
                currentSprite = tutorial2Sprite;
            }
            else
            {
                currentSprite = tutorial1Sprite;

                tutorialArrowImage.gameObject.SetActive(true);
            }
            tutorialImage.sprite = currentSprite;

            // Flip sprite depending on user preferences.
            if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right)
            {
                // Right-handed mode mirrors both images horizontally; Left restores normal scale,
                // and any other setting keeps the current scale.
                tutorialImage.transform.localScale = new Vector3(-1, 1, 1);
                tutorialArrowImage.transform.localScale = new Vector3(-1, 1, 1);
            }
            else if(GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
            {
                tutorialImage.transform.localScale = new Vector3(1, 1, 1);
                tutorialArrowImage.transform.localScale = new Vector3(1, 1, 1);
            }

            yield return new WaitForSeconds(repeatTime);
        }
    }
}
