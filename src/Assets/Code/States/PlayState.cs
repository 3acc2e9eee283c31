/*
 * Single-player play screen. The constructor resumes time, sets music and camera volumes, and
 * prepares the score style. StateUpdate switches to LostState once PlayerControl reports game
 * over, and ShowIt draws the score plus a tilt hint during the first two seconds.
 */
using UnityEngine;
using Assets.Code.Interfaces;

namespace Assets.Code.States
{
    public class PlayState : IStateBase
    {
        private StateManager manager;
        private GameObject player;
        private PlayerControl controller;
        private GameObject camera;
        private GUISkin gameSkin;
        private GUIStyle scoreStyle;
        private Texture2D phoneTiltTexture;
        private LanguageManager thisLanguageManager;
        public PlayState(StateManager managerRef)
        {
            manager = managerRef;
            Debug.Log("PLAYSTATE");
            gameSkin = Resources.Load("GameSkin") as GUISkin;
            player = GameObject.Find("Player");
            camera = GameObject.Find("Main Camera");
            phoneTiltTexture = Resources.Load("phonetilt") as Texture2D;
            // Undoes the pause that the options screen sets.
            Time.timeScale = 1;
            controller = player.GetComponent<PlayerControl>();
            manager.audio.mute = false;
            manager.audio.volume = 0.8f;
            camera.audio.volume = 0.06f;
            thisLanguageManager = LanguageManager.Instance;
            scoreStyle = new GUIStyle();
            scoreStyle.alignment = TextAnchor.MiddleCenter;
            scoreStyle.normal.textColor = Color.white;
            scoreStyle.fontSize = 160;
        }
        public void StateUpdate()
        {
            if (controller.gameOver)
            {
                // Camera volume rises from 0.06 to 0.08 before the lost screen takes over.
                camera.audio.volume = 0.08f;
                manager.SwitchState(new LostState(manager));
            }

        }
        public void ShowIt()
        {
            GUI.skin = this.gameSkin;
            GUI.Label(new Rect(0, 150, 1080, 200), controller.playerScore.ToString(), this.scoreStyle);
            if (Time.timeSinceLevelLoad < 2f)
            {
                GUI.DrawTexture(new Rect(390, 1648, 300, 300), this.phoneTiltTexture);
                // The score style is shared, so it shrinks to 32 for the hint and goes back to 160
                // for the next frame's score.
                scoreStyle.fontSize = 32;
                GUI.Label(new Rect(340, 1548, 400, 128), thisLanguageManager.GetTextValue("PhoneTilt.Key"), this.scoreStyle);
                scoreStyle.fontSize = 160;
            }
        }
    }
}
