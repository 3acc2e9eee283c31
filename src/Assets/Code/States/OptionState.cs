/*
 * Options screen that pauses the game and lets the player change tilt sensitivity in 10% steps and
 * toggle sound. The constructor reads the current sensitivity value from the Option object and the
 * percent from PlayerPrefs. ShowIt draws localized labels and buttons on each GUI pass, writes
 * every change to both OptionScript.Option and PlayerPrefs, and returns to BeginState on Back or
 * Escape.
 */
using UnityEngine;
using Assets.Code.Interfaces;

namespace Assets.Code.States
{
    public class OptionState : IStateBase
    {

        private StateManager manager;
        private float option;
        private int sensePersent;
        /// <summary>
        /// Holds the live sensitivity; option is a local copy that is written back after each
        /// change.
        /// </summary>
        private OptionScript optionScript;
        private PlayerControl controller;
        private GUISkin gameSkin;
        private GUIStyle st;
        private Texture2D backButtonTexture;
        private GUIStyle buttonStyle;
        private AudioScript audioController;
        private LanguageManager thisLanguageManager;
        private Texture2D buttonSoundTexture;
        public OptionState(StateManager managerRef)
        {
            manager = managerRef;
            // Stops game time while this screen is open; PlayState sets it back to 1.
            Time.timeScale = 0;
            optionScript = GameObject.Find("Option").GetComponent<OptionScript>();
            option = optionScript.Option;
            // GetInt returns 0 when the key was never saved, so a first visit shows 0%.
            sensePersent = PlayerPrefs.GetInt("sensePersent");
            controller = GameObject.Find("Player").GetComponent<PlayerControl>();
            gameSkin = Resources.Load("GameSkin") as GUISkin;
            backButtonTexture = Resources.Load("buttonTextureNormal") as Texture2D;
            st = new GUIStyle();
            st.fontSize = 100;
            st.normal.textColor = Color.white;
            st.alignment = TextAnchor.MiddleCenter;
            buttonStyle = new GUIStyle();
            buttonStyle.normal.background = backButtonTexture;
            buttonStyle.normal.textColor = Color.white;
            buttonStyle.fontSize = 32;
            buttonStyle.alignment = TextAnchor.MiddleCenter;
            buttonSoundTexture = Resources.Load("buttonSound") as Texture2D;
            audioController = GameObject.Find("Player").GetComponent<AudioScript>();
            thisLanguageManager = LanguageManager.Instance;

        }
        /// <summary>
        /// Nothing runs per frame; all the work happens in ShowIt's button handlers.
        /// </summary>
        public void StateUpdate()
        {
        }
        public void ShowIt()
        {
            GUI.skin = gameSkin;
            //button Back
            if (GUI.Button(new Rect(50, 1770, 250, 100), thisLanguageManager.GetTextValue("Back.Key"), this.buttonStyle) || Input.GetKeyDown(KeyCode.Escape))
            {
                this.manager.SwitchState(new BeginState(this.manager));
            }
            // The shared button style is enlarged for the + and - buttons and set back to 32
            // afterwards, so the next pass's Back button draws at 32.
            buttonStyle.fontSize = 150;
            st.fontSize = 50;
            GUI.Label(new Rect(0, 980, 800, 250), thisLanguageManager.GetTextValue("Sensitivity.Key"), st);
            GUI.Label(new Rect(0, 480, 800, 250), thisLanguageManager.GetTextValue("SoundOnOff.Key"), st);
            st.fontSize = 100;
            if (GUI.Button(new Rect(800, 980, 200, 200), "+", this.buttonStyle))
            {
                audioController.PlaySound(audioController.click);
                // The percent moves by 10 and option by 0.01 together, bounded to -100..100: from
                // 90, one press gives 100; at 100, nothing changes.
                if (sensePersent < 100)
                {
                    option = option + 0.01f;
                    sensePersent = sensePersent + 10;
                    optionScript.Option = option;
                    PlayerPrefs.SetFloat("Option", option);
                    PlayerPrefs.SetInt("sensePersent", sensePersent);
                    Debug.Log(sensePersent);
                }
            }
            GUI.Label(new Rect(0, 1150, 800, 250), sensePersent.ToString() + "%", st);
            if (GUI.Button(new Rect(800, 1290, 200, 200), "-", this.buttonStyle))
            {
                audioController.PlaySound(audioController.click);
                if (sensePersent > -100)
                {
                    option = option - 0.01f;
                    sensePersent = sensePersent - 10;
                    optionScript.Option = option;
                    PlayerPrefs.SetFloat("Option", option);
                    PlayerPrefs.SetInt("sensePersent", sensePersent);
                    Debug.Log(sensePersent);
                }
            }
            buttonStyle.fontSize = 32;
            if (GUI.Button(new Rect(800, 500, 200, 200), buttonSoundTexture))
            {
                audioController.PlaySound(audioController.click);
                // Toggles volume between 1 and 0: |1 - 1| = 0 and |0 - 1| = 1.
                AudioListener.volume = Mathf.Abs(AudioListener.volume - 1);
            }
            // Muted state is drawn as a large slash over the sound button, and the font size is
            // put back afterwards.
            if (AudioListener.volume == 0)
            {
                st.fontSize = 200;
                GUI.Label(new Rect(805, 505, 200, 200), "/", st);
                st.fontSize = 100;
            }
        }
    }
}
