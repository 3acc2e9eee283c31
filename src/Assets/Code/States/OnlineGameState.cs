/*
 * Runs a two-player online race over Google Play Games real-time multiplayer as one state of a
 * StateManager. ShowIt draws the matchmaking, setup and result screens, StateUpdate drives the
 * per-frame match flow, and the listener callbacks feed room and message events into shared flags.
 * The phase is held in beforeStart and afterStart. After a room connects, both peers send their
 * ship choice and an accept message, then the host builds 31 obstacles and streams them one
 * message at a time to the guest. Once all are placed, both peers spawn the opponent avatar and
 * exchange positions until a finish or quit message sets the outcome. Messages are byte arrays
 * told apart by length and a tag byte, and leaving goes through Exit, LeaveRoom and OnLeftRoom,
 * which resets everything and returns to BeginState.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Interfaces;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using GoogleMobileAds.Api;
using Random = UnityEngine.Random;

namespace Assets.Code.States
{    
    /// <summary>
    /// Implements RealTimeMultiplayerListener so this same object can be passed to the room
    /// creation calls in ShowIt and receive their callbacks.
    /// </summary>
    public class OnlineGameState : MonoBehaviour, IStateBase, RealTimeMultiplayerListener
    {
        /// <summary>
        /// Both bounds are 1, so every room created here holds exactly two players, which the
        /// two-avatar setup and the participants[1] host test rely on.
        /// </summary>
        private const int MinOpponents = 1;
        private const int MaxOpponents = 1;
        private const int GameVariant = 0;
        private StateManager manager; 

        
        /// <summary>
        /// True from a successful OnRoomConnected until setup finishes; while it is set, incoming
        /// messages are read as setup commands.
        /// </summary>
        private bool beforeStart = false;
        /// <summary>
        /// Filled in OnRoomConnected; the entry at index 1 decides which peer hosts.
        /// </summary>
        private List<Participant> participants;
        private Participant Myself;

        private int rand;
        private byte randFromOnline = 1;
        /// <summary>
        /// Set when the local player presses Accept.
        /// </summary>
        private bool randomDone;
        /// <summary>
        /// Set when the opponent's single-byte 0 accept arrives; the host builds the level only
        /// when this and randomDone are both true.
        /// </summary>
        private bool randFromOnlineDone;

        /// <summary>
        /// True on the peer that generates and sends the obstacles; the host spawns at
        /// spawnPosition2 and the guest at spawnPosition1.
        /// </summary>
        private bool isHosting;

        /// <summary>
        /// The 31 obstacle instances, built locally on the host or from received messages on the
        /// guest; its Length caps both the send and receive counters.
        /// </summary>
        private GameObject[] allObstacles;

        /// <summary>
        /// Set once CreateLevel has placed the last obstacle, which lets the host start sending.
        /// </summary>
        private bool lvlloaded;

        private bool getObstacles = true;
        /// <summary>
        /// Obstacles sent so far by the host; a received single-byte 2 also advances it. Reaching
        /// 31 ends setup.
        /// </summary>
        private byte numberOfSendObs = 0;
        /// <summary>
        /// Obstacles received so far by the guest; reaching 31 ends setup on that side.
        /// </summary>
        private byte numberOfReceiveObs = 0;
        private float PositYObstacle;
        private GameObject Player;
        private GameObject Obstacles;
        private GameObject OnlinePlayerOne;
        private GameObject OnlinePlayer;
        private GameObject Finish;
        private PlayerControl controller;
        /// <summary>
        /// Default spawn points; the constructor replaces them with the Player's own y and z,
        /// keeping x at -2 and 2.
        /// </summary>
        private Vector3 spawnPosition1 = new Vector3(-2, 0, 0);
        private Vector3 spawnPosition2 = new Vector3(2, 0, 0);
        private GUISkin gameSkin;
        private GUIStyle menuStyle;
        /// <summary>
        /// Set at the start of CreateLevel so StateUpdate does not build the level a second time.
        /// </summary>
        private bool lvlloading;
        /// <summary>
        /// Frame counter shared by both phases. It paces obstacle sends every 15 frames before the
        /// race and packets every 5 frames during it, and is reset at the phase change.
        /// </summary>
        private byte frame;

        /// <summary>
        /// True once avatars are spawned; incoming messages are then read as race commands.
        /// </summary>
        private bool afterStart;

        private GameObject Bang;
        /// <summary>
        /// IWIN and ILOOSE are the outcome flags. Either one switches ShowIt to a result screen and
        /// stops the finish check in StateUpdate.
        /// </summary>
        private bool IWIN;
        private bool ILOOSE;
        /// <summary>
        /// Set by the first opponent position packet; until then the player is held upright and the
        /// race controls stay off.
        /// </summary>
        private bool recived;
        private int length;
        
        private bool randomGame;
        /// <summary>
        /// True while matchmaking or setup is pending. It shows room progress and makes Back leave
        /// the room through Exit rather than going straight to the menu.
        /// </summary>
        private bool loading;
        private bool OnlinePlayerReady;
        /// <summary>
        /// Room setup progress from OnRoomSetupProgress, shown while loading.
        /// </summary>
        private float progr;
        private GameObject End;
        private bool ready;
        /// <summary>
        /// The opponent's ship, taken from the two-byte tag 9 message and applied to the opponent
        /// avatar when the race starts.
        /// </summary>
        private byte materialNumber;
        private GameObject onlineTexture;
        private IAPScript store;
        private CloudConnected cloudConnected;
        /// <summary>
        /// Guards GiveCoins and AddWinToWinCount so they run once per win even though ShowIt runs
        /// on every GUI pass.
        /// </summary>
        private bool isCoinsGiven;
        /// <summary>
        /// The reward chosen by GiveCoins, shown on the win screen.
        /// </summary>
        private byte coinsGiven;
        private LanguageManager thisLanguageManager;
        private GUIStyle backButtonStyle;
        private Texture2D backButtonTexture;
        private Texture2D endGameButton;
        private Texture2D cupTexture;
        private Texture2D coins;
        private Texture2D leaderboardsButton;
        private AudioScript audioController;
        private GameObject camera;
        private BannerView bannerView;

        /// <summary>
        /// Looks up scene objects by name, so Player, StoreManager, Cloud, Main Camera and the
        /// resources loaded here must exist when the state is created. It keeps managerRef for the
        /// later switch back to BeginState.
        /// </summary>
        public OnlineGameState(StateManager managerRef)
        {
            // The banner is loaded now but stays hidden until a win or loss screen shows it.
            bannerView = new BannerView("YOUR_AD_UNIT_ID", AdSize.Banner, AdPosition.Top);
            AdRequest request = new AdRequest.Builder().AddTestDevice("SIMULATOR").AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
            bannerView.LoadAd(request);
            bannerView.Hide();
            // A timeout of -1 keeps the screen from dimming during a match.
            Screen.sleepTimeout = -1;
            manager = managerRef;
            // Time scale 1 runs physics and timing at normal speed for the race.
            Time.timeScale = 1;

            // Sized for one level of 31 obstacles, indices 0 to 30.
            allObstacles = new GameObject[31];
            Debug.Log("bestONLINEPLAY EVER");
            
            gameSkin = Resources.Load("GameSkin") as GUISkin;
            Obstacles = Resources.Load("Obstacle") as GameObject;
            Finish = Resources.Load("Finish") as GameObject;
            Player = GameObject.Find("Player");
            Bang = Resources.Load("ShockWaveExplosion") as GameObject;
            controller = Player.GetComponent<PlayerControl>();
            // The spawn points keep the Player's height and depth, so only x separates the two
            // racers.
            spawnPosition1 = new Vector3(-2, Player.transform.position.y, Player.transform.position.z);
            spawnPosition2 = new Vector3(2, Player.transform.position.y, Player.transform.position.z);
            OnlinePlayer = Resources.Load("OnlinePlayer") as GameObject;
            // Activating Play Games makes it the Social platform, which the leaderboard calls
            // later in this class use.
            PlayGamesPlatform.Activate();
            controller.endOnline = false;
            store = GameObject.Find("StoreManager").GetComponent<IAPScript>();
            cloudConnected = GameObject.Find("Cloud").GetComponent<CloudConnected>();
            isCoinsGiven = false;
            thisLanguageManager = LanguageManager.Instance;
            backButtonTexture = Resources.Load("buttonTextureNormal") as Texture2D;
            endGameButton = Resources.Load("ButtonEndGameArrow") as Texture2D;
            backButtonStyle = new GUIStyle();
            backButtonStyle.normal.background = backButtonTexture;
            backButtonStyle.fontSize = 32;
            backButtonStyle.normal.textColor = Color.white;
            backButtonStyle.alignment = TextAnchor.MiddleCenter;
            cupTexture = Resources.Load("CupOnlineGame") as Texture2D;
            coins = Resources.Load("coins") as Texture2D;
            leaderboardsButton = Resources.Load("ButtonShowBest") as Texture2D;
            
            menuStyle = new GUIStyle();
            menuStyle.fontSize = 32;
            menuStyle.normal.textColor = Color.white;
            menuStyle.alignment = TextAnchor.MiddleCenter;
            audioController = GameObject.Find("Player").GetComponent<AudioScript>();
            camera = GameObject.Find("Main Camera");
            manager.audio.mute = false;
            manager.audio.volume = 0.8f;
            camera.audio.volume = 0.06f;
        }

        /// <summary>
        /// Host-only level build, streamed to the guest afterwards. Obstacles sit 6 units apart in
        /// y, from 6 at i = 0 to 186 at i = 30, all below the finish at 200, with x drawn between 6
        /// and 10.1.
        /// </summary>
        private void CreateLevel()
        {
            //Действия проводимые перед стартом матча
            lvlloading = true;

            for (int i = 0; i <= 30; i++)
            {
                Vector3 obsVec = new Vector3(Random.Range(6f, 10.1f), 6 * (i + 1), 0);
                allObstacles[i] = Instantiate(Obstacles, obsVec, Quaternion.identity) as GameObject;

                // Marks the level complete only at the last index, which is what lets StateUpdate
                // begin sending.
                if (i == 30)
                {
                    lvlloaded = true;
                }
            }
        }

        /// <summary>
        /// Advances the match by one step per call. It holds the player until the race, settles
        /// hosting, builds and streams the level and spawns both racers. During the race it sends
        /// packets on a frame count and checks for the finish.
        /// </summary>
        public void StateUpdate()
        {
            // Before any room connects, the player is pinned at the origin with no rotation.
            if (!afterStart && !beforeStart)
            {
                Player.rigidbody.transform.position = Vector3.zero;
                Player.rigidbody.transform.rotation = Quaternion.identity;
            }

            // The Count check makes participants[1] safe to read, and the && keeps participants
            // from being touched before OnRoomConnected fills it.
            if (beforeStart && participants.Count>1) 
            {
               
                Player.rigidbody.transform.position = Vector3.zero;
                Player.rigidbody.transform.rotation = Quaternion.identity;

                // Hosting is decided once per match. Each peer runs the same test on its own list,
                // and the one whose id sits at index 1 hosts, which yields a single host as long
                // as both lists are ordered alike.
                if (!ready)
                {
                    Participant p = PlayGamesPlatform.Instance.RealTime.GetSelf();
                    if (participants[1].ParticipantId == p.ParticipantId)
                    {
                        isHosting = true;
                    }

                    ready = true;
                }

                // The host builds only after both Accepts: randomDone from its own button and
                // randFromOnlineDone from the opponent's 0 message.
                if (randFromOnlineDone && randomDone && isHosting && !lvlloading)
                {
                    CreateLevel();
                }

                // One obstacle goes out every 15 frames as a reliable 9-byte message: x float in
                // bytes 0-3, y float in 4-7 and tag 1 in byte 8. All 31 take about 465 frames.
                if (randFromOnlineDone && randomDone && isHosting && lvlloaded && numberOfSendObs < allObstacles.Length)
                {
                    frame++;

                    if (frame >= 15)
                    {
                        var data = new byte[9];

                        // BitConverter yields the float's four bytes in native order, and the
                        // receiver rebuilds them with BitConverter.ToSingle.
                        byte[] xPos = BitConverter.GetBytes(allObstacles[numberOfSendObs].transform.position.x);
                        byte[] yPos = BitConverter.GetBytes(allObstacles[numberOfSendObs].transform.position.y);
                        for (int i = 0; i <= 3; i++)
                        {
                            data[i] = xPos[i];
                            data[i + 4] = yPos[i];
                        }
                        data[8] = 1;
                        numberOfSendObs++;
                        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
                        frame = 0;
                    }
                }

                // Either counter reaching 31 ends setup, since the host counts sends and the guest
                // counts receipts. Clearing beforeStart below stops this block from running again.
                if (numberOfSendObs == 31 || numberOfReceiveObs == 31)
                {
                    loading = false;
                    // The host starts at x = 2 with the opponent avatar at x = -2, and the guest
                    // gets the mirror image, so both see the same layout. The finish is placed at
                    // y = 200 in the player's column.
                    if (isHosting)
                    {
                        controller.endOnline = false;
                        Player.transform.position = spawnPosition2;
                        End = Instantiate(Finish, new Vector3(Player.transform.position.x, 200, Player.transform.position.z), Quaternion.identity) as GameObject;
                        OnlinePlayerOne = Instantiate(OnlinePlayer, spawnPosition1, Quaternion.identity) as GameObject;
                        onlineTexture = GameObject.Find("OnlineTexture");
                        // Passes materialNumber, the ship the opponent announced in its tag 9
                        // message, to the OnlineTexture object's Change method.
                        onlineTexture.SendMessage("Change", materialNumber);
                        beforeStart = false;
                        afterStart = true;
                        frame = 0;
                    }

                    if (!isHosting)
                    {
                        controller.endOnline = false;
                        Player.transform.position = spawnPosition1;
                        End = Instantiate(Finish, new Vector3(Player.transform.position.x, 200, Player.transform.position.z), Quaternion.identity) as GameObject;
                        OnlinePlayerOne = Instantiate(OnlinePlayer, spawnPosition2, Quaternion.identity) as GameObject;
                        onlineTexture = GameObject.Find("OnlineTexture");
                        onlineTexture.SendMessage("Change", materialNumber);
                        beforeStart = false;
                        afterStart = true;
                        frame = 0;
                        
                        // The guest sends reliable single-byte 6, which the peer's setup-phase
                        // handler records as OnlinePlayerReady.
                        byte[] data = new byte[1];
                        data[0] = 6;
                        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
                    }
                }
            }

            if (afterStart)
            {
                frame++;
                
                // Keeps the player upright until the opponent's first position arrives.
                if (!recived)
                {
                    Player.transform.rotation = Quaternion.identity;
                }

                // On the first received position, the race controls are switched on and the player
                // is put back on its spawn point, so any drift during the wait is dropped.
                if (!controller.OnlineGameEnable && recived)
                {
                    controller.OnlineGameEnable = true;

                if (!isHosting)
                {
                    Player.transform.position = spawnPosition1;
                }

                if (isHosting)
                {
                    Player.transform.position = spawnPosition2;
                }

                }

                // Every 5 frames exactly one packet goes out: the explosion if the controller
                // flagged one, otherwise the position. SendBang clears the flag, so the next cycle
                // sends positions again.
                if(frame >= 5)
                {
                    if (!controller.OnlineBangCall)
                    {
                        Send();
                    }

                    if (controller.OnlineBangCall)
                    {
                        SendBang();
                    }  
                    frame = 0;
                }

                // When the controller reports the finish and no outcome is set yet, this peer wins
                // and tells the other with reliable single-byte 5. Because frame is 0 to 4 at this
                // point, frame >= 3 passes only on two frames of each cycle.
                if (controller.Finish && !IWIN && !ILOOSE && frame>=3)
                {
                    byte[] data = new byte[1];
                    data[0] = 5;
                    controller.endOnline = true;
                    IWIN = true;
                    PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
                }
            }                        
        }

        /// <summary>
        /// Sends position and tilt as 13 unreliable bytes: x in 0-3, y in 4-7, z rotation in
        /// degrees in 8-11 and tag 3 in byte 12. A fresh packet follows every 5 frames, so a lost
        /// one is soon replaced.
        /// </summary>
        private void Send()
        {
            bool reliable = false;
            byte[] xPos = BitConverter.GetBytes(Player.rigidbody.position.x);
            byte[] yPos = BitConverter.GetBytes(Player.rigidbody.position.y);
            byte[] zRot = BitConverter.GetBytes(Player.transform.rotation.eulerAngles.z);
            var data = new byte[12];

            for (int i = 0; i <= 3; i++)
            {
                data[i] = xPos[i];
                data[i + 4] = yPos[i];
                data[i + 8] = zRot[i];
            }

            // Growing from 12 to 13 bytes keeps the copied floats and adds the tag slot.
            Array.Resize(ref data, 13);
            data[12] = 3;

            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, data);
        }

        /// <summary>
        /// Sends the controller's explosion point as 9 unreliable bytes, x and y floats then tag 4
        /// in byte 8. Clearing OnlineBangCall sends each explosion once. The layout matches the
        /// obstacle message, but the tag and the receiver's phase keep them apart.
        /// </summary>
        private void SendBang()
        {
            bool reliable = false;
            byte[] xPos = BitConverter.GetBytes(controller.OnlineBang.x);
            byte[] yPos = BitConverter.GetBytes(controller.OnlineBang.y);
            var data = new byte[8];

            for (int i = 0; i <= 3; i++)
            {
                data[i] = xPos[i];
                data[i + 4] = yPos[i];
            }
            Array.Resize(ref data, 9);
            data[8] = 4;
            controller.OnlineBangCall = false;
            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, data);

        }

        /// <summary>
        /// Immediate-mode GUI drawn on every GUI pass. Which screen appears depends on beforeStart,
        /// afterStart, loading and the outcome flags, and each button acts in the pass where it is
        /// clicked. Rectangles are fixed pixel positions laid out for a 1080-wide screen.
        /// </summary>
        public void ShowIt()
        {
            GUI.skin = gameSkin;

            if (!beforeStart && !afterStart)
            {
                // Each of the three match buttons passes this object as listener, so room events
                // come back to the callbacks further down.
                if (GUI.Button(new Rect(550, 820, 500, 200),
                    thisLanguageManager.GetTextValue("CreateGame.Key"), backButtonStyle))
                {
                    // show the default invitation UI
                    PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(MinOpponents, MaxOpponents, GameVariant, this);
                    loading = true;
                }

                if (GUI.Button(new Rect(550, 1170, 500, 200),
                    thisLanguageManager.GetTextValue("Connect.Key"), backButtonStyle))
                {
                    //connect to player who have tried to connect before (on enemy screen)
                    PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this);
                    loading = true;
                }

                if (GUI.Button(new Rect(550, 1520, 500, 200),
                        thisLanguageManager.GetTextValue("RandomGame.Key"), backButtonStyle))
                {
                    //connect to enemy, who want random play. 
                    randomGame = true;
                    loading = true;
                    PlayGamesPlatform.Instance.RealTime.CreateQuickGame(MinOpponents,MaxOpponents,GameVariant, this);
                }

                // With matchmaking pending, Back goes through Exit, and OnLeftRoom does the return
                // to the menu.
                if (loading)
                {
                    if (GUI.Button(new Rect(50, 1770, 250, 100),
                    thisLanguageManager.GetTextValue("Back.Key"), backButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
                    {
                        audioController.PlaySound(audioController.click);
                        Exit();
                    }
                }

                // With nothing pending, Back resets the state here and switches straight to
                // BeginState without calling LeaveRoom.
                if (!loading)
                {
                    if (GUI.Button(new Rect(50, 1770, 250, 100),
                        thisLanguageManager.GetTextValue("Back.Key"), backButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
                    {
                        audioController.PlaySound(audioController.click);
                        bannerView.Destroy();
                        foreach (GameObject o in allObstacles)
                        {
                            Destroy(o);
                        }
                        Destroy(End);
                        controller.endOnline = false;
                        controller.OnlineGameEnable = false;
                        beforeStart = false;
                        rand = 0;
                        randFromOnline = 1;
                        randomDone = false;
                        randFromOnlineDone = false;
                        isHosting = false;
                        allObstacles = new GameObject[31]; 
                        lvlloaded = false;
                        numberOfSendObs = 0;
                        numberOfReceiveObs = 0;
                        getObstacles = true;
                        PositYObstacle = 0;
                        lvlloading = false;
                        frame = 0;
                        afterStart = false;
                        IWIN = false;
                        ILOOSE = false;
                        randomGame = false;
                        loading = false;
                        OnlinePlayerReady = false;
                        recived = false;
                        progr = 0;
                        length = 0;
                        controller.OnlineGameEnable = false;
                        controller.Finish = false;
                        controller.endOnline = false;
                        ready = false;
                        manager.SwitchState(new BeginState(manager));
                    }

                }
            }

            if (beforeStart)
            {
                if(randFromOnlineDone)
                {
                    GUI.Label(new Rect(200, 400, 600, 250), thisLanguageManager.GetTextValue("YourEnemyReady.Key") + " ", menuStyle);
                }

                if (!randFromOnlineDone)
                {
                    GUI.Label(new Rect(200, 400, 600, 250),thisLanguageManager.GetTextValue("YourEnemyNotReady.Key") + " ", menuStyle);
                }

                // Percent comes from integer division: 15 of 31 gives 1500 / 31 = 48. The bar
                // draws n * 10 / 31 + 1 marks, so 1 gives 1 mark, 15 gives 5 and 31 gives 11.
                if (numberOfSendObs>0)
                {
                    GUI.Label(new Rect(200, 600, 600, 250), thisLanguageManager.GetTextValue("Loading.Key") + (numberOfSendObs*100/31).ToString() + "%", menuStyle);

                    string progress = string.Empty;

                    for (int i = 0; i <= (numberOfSendObs*10/31); i++)
                    {
                        progress += "|";
                    }

                    GUI.Label(new Rect(200, 650, 600, 250), progress, menuStyle);
                }

                // The guest's gauge uses its receive count with the same arithmetic.
                if (numberOfReceiveObs > 0)
                {
                    GUI.Label(new Rect(200, 600, 600, 250), thisLanguageManager.GetTextValue("Loading.Key") + (numberOfReceiveObs * 100 / 31).ToString() + "%", menuStyle);

                    string progress = string.Empty;
                    for (int i = 0; i <= (numberOfReceiveObs * 10 / 31); i++)
                    {
                        progress += "|";
                    }

                    GUI.Label(new Rect(200, 650, 600, 250), progress, menuStyle);
                }
                GUI.Label(new Rect(0, 1100, 1080, 200), thisLanguageManager.GetTextValue("EnemyFound.Key"), menuStyle);
                // Accept sends reliable single-byte 0, which the peer records as
                // randFromOnlineDone, and sets randomDone here; the host needs both before it
                // builds the level.
                if (GUI.Button(new Rect(415, 1300, 250, 100), thisLanguageManager.GetTextValue("Accept.Key"), backButtonStyle))
                {
                    byte[] data = new byte[1];
                    data[0] = 0;
                    PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
                    randomDone = true;
                }

                if (GUI.Button(new Rect(50, 1770, 250, 100),
                    thisLanguageManager.GetTextValue("Back.Key"), backButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
                {
                    audioController.PlaySound(audioController.click);
                    Exit();
                }
            }

            if (afterStart)
            {
                if (!IWIN && !ILOOSE)
                {
                    // The rank shows 1 when the player is higher and 2 when lower; at equal
                    // heights neither label is drawn. The number below is the distance left to the
                    // finish at y = 200.
                    if (Player.transform.position.y > OnlinePlayerOne.transform.position.y)
                    {
                        GUI.Label(new Rect(0, 200, 1080, 250), "1", menuStyle);
                    }

                    if (Player.transform.position.y < OnlinePlayerOne.transform.position.y)
                    {
                        GUI.Label(new Rect(0, 200, 1080, 250), "2", menuStyle);
                    }
                    GUI.Label(new Rect(0, 300, 1080, 250), (200 - Player.transform.position.y).ToString(), menuStyle); 
                    
                    //to main menu while in game
                    if (GUI.Button(new Rect(50, 1770, 250, 100), thisLanguageManager.GetTextValue("Back.Key"), backButtonStyle) || Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Quitting mid-race counts as a loss here and sends reliable single-byte
                        // 7, which the peer's race handler turns into a win.
                        audioController.PlaySound(audioController.click);
                        controller.endOnline = true;
                        ILOOSE = true;

                        var data = new byte[1];
                        data[0] = 7;
                        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
                    }
                }

                if (IWIN)
                {
                    bannerView.Show();

                    // ShowIt runs every GUI pass, so isCoinsGiven limits the reward and the win
                    // count to once per race.
                    if (!isCoinsGiven)
                    {
                        GiveCoins();
                        AddWinToWinCount();
                        isCoinsGiven = true;
                    }

                    GUI.Label(new Rect(0, 250, 1080, 250), thisLanguageManager.GetTextValue("YouHaveWon.Key"), menuStyle);
                    GUI.DrawTexture(new Rect(284, 450, 512, 512), cupTexture);
                    GUI.Label(new Rect(300, 900, 150, 200), thisLanguageManager.GetTextValue("Earned.Key") + "   " + coinsGiven.ToString(), menuStyle);
                    GUI.Label(new Rect(500, 900, 500, 200), coins, menuStyle);
                    // Uses Win.Key for exactly one win and Wins.Key for any other count, zero
                    // included.
                    GUI.Label(new Rect(0, 1150, 1080, 100), new GUIContent(cloudConnected.onlineWinsCount == 1 ? cloudConnected.onlineWinsCount.ToString() + " " + thisLanguageManager.GetTextValue("Win.Key") : (cloudConnected.onlineWinsCount.ToString() + " " + thisLanguageManager.GetTextValue("Wins.Key")), cupTexture), menuStyle);
                   
                    if (GUI.Button(new Rect(40, 1520, 500, 260), endGameButton))
                    {
                        Exit();
                    }
                    if (GUI.Button(new Rect(540, 1520, 500, 260), leaderboardsButton))
                    {
                        //show leaderboards
                        audioController.PlaySound(audioController.click);
                        Social.ShowLeaderboardUI();
                    }
                }

                // The loss screen shows the win count but gives no reward.
                if (ILOOSE)
                {
                    bannerView.Show();
                    GUI.Label(new Rect(0, 400, 1080, 250), thisLanguageManager.GetTextValue("YouHaveLost.Key"), menuStyle);
                    GUI.Label(new Rect(0, 1150, 1080, 100), new GUIContent(cloudConnected.onlineWinsCount == 1 ? cloudConnected.onlineWinsCount.ToString() + " " + thisLanguageManager.GetTextValue("Win.Key") : (cloudConnected.onlineWinsCount.ToString() + " " + thisLanguageManager.GetTextValue("Wins.Key")), cupTexture), menuStyle);
                    if (GUI.Button(new Rect(40, 1520, 500, 260), endGameButton))
                    {
                        Exit();
                    }
                    if (GUI.Button(new Rect(540, 1520, 500, 260), leaderboardsButton))
                    {
                        //show leaderboards
                        audioController.PlaySound(audioController.click);
                        Social.ShowLeaderboardUI();
                    }
                }
            }

            // progr is the raw setup progress from OnRoomSetupProgress, appended to the loading
            // text.
            if (loading)
            {
                GUI.Label(new Rect(200, 200, 600, 250), thisLanguageManager.GetTextValue("Loading.Key")+ progr.ToString(), menuStyle);
            }
        }

        /// <summary>
        /// Raises cloudConnected.onlineWinsCount and writes it to save slots 10, 11 and 12. It then
        /// reloads and reports the total to the leaderboard with an empty callback, so a failed
        /// report goes unnoticed.
        /// </summary>
        private void AddWinToWinCount()
        {
            cloudConnected.LoadShips();
            cloudConnected.onlineWinsCount++;

            //the win count is stored as 3 digits
            //each digit is saved separately

            cloudConnected.SaveState(10, 0, Convert.ToByte(cloudConnected.onlineWinsCount / 100));

            // For 347, slot 10 gets 347 / 100 = 3, slot 11 gets (347 % 100) / 10 = 4 and slot 12
            // gets 347 % 10 = 7.
            cloudConnected.SaveState(11, 0, Convert.ToByte((cloudConnected.onlineWinsCount%100)/10));

            cloudConnected.SaveState(12, 0, Convert.ToByte(cloudConnected.onlineWinsCount%10));

            cloudConnected.LoadShips();

            Social.ReportScore(cloudConnected.onlineWinsCount, "YOUR_LEADERBOARD_ID", (bool success) =>
            {
            });
        }

        /// <summary>
        /// The reward depends on the first of the six ship slots that holds 2: slots 0 to 5 give 3,
        /// 4, 6, 8, 12 and 16 coins. The amount is passed to store.UseCoins and kept in coinsGiven
        /// for the win screen.
        /// </summary>
        private void GiveCoins()
        {
            int noShips = 0;
            for (int i = 0; i < 6; i++)
            {
                if (cloudConnected.ships[i]==2)
                {
                    switch (i)
                    {
                        case 0:
                            store.UseCoins(3);
                            coinsGiven = 3;
                            break;
                        case 1:
                            store.UseCoins(4);
                            coinsGiven = 4;
                            break;
                        case 2:
                            store.UseCoins(6);
                            coinsGiven = 6;
                            break;
                        case 3:
                            store.UseCoins(8);
                            coinsGiven = 8;
                            break;
                        case 4:
                            store.UseCoins(12);
                            coinsGiven = 12;
                            break;
                        case 5:
                            store.UseCoins(16);
                            coinsGiven = 16;
                            break;
                    }
                    // Stops at the first match, so noShips stays below 6 and the fallback is
                    // skipped. For example, a first 2 at index 2 gives 6 coins with noShips = 2.
                    break;
                }
                noShips++;
            }

            // noShips reaches 6 only when no slot holds 2, and that case gives 2 coins.
            if (noShips==6)
            {
                store.UseCoins(2);
                coinsGiven = 2;
            }
        }

        /// <summary>
        /// Clears obstacles and local flags, then leaves the room. The finish marker, opponent
        /// avatar, banner and the switch to BeginState are handled in OnLeftRoom.
        /// </summary>
        private void Exit()
        {
            foreach (GameObject o in allObstacles)
            {
                Destroy(o);
            }
            controller.endOnline = false;
            controller.OnlineGameEnable = false;
            beforeStart = false;
            rand = 0;
            randFromOnline = 1;
            randomDone = false;
            randFromOnlineDone = false;
            isHosting = false;
            lvlloaded = false;
            numberOfSendObs = 0;
            numberOfReceiveObs = 0;
            getObstacles = true;
            PositYObstacle = 0;
            lvlloading = false;
            frame = 0;
            afterStart = false;
            IWIN = false;
            ILOOSE = false;
            randomGame = false;
            loading = false;
            OnlinePlayerReady = false;
            recived = false;
            progr = 0;
            length = 0;
            ready = false;
            controller.Finish = false;
            controller.endOnline = false;
            controller.OnlineGameEnable = false;

            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }

        /// <summary>
        /// Setup progress reported by the platform, kept for the loading label.
        /// </summary>
        public void OnRoomSetupProgress(float progress)
        {
            progr = progress;
        }

        /// <summary>
        /// On success it stores the participants, starts setup and sends the local ship as reliable
        /// bytes [9, ship], which the peer keeps as materialNumber. On failure only loading drops,
        /// so the menu's Back then returns directly.
        /// </summary>
        public void OnRoomConnected(bool success)
        {
            if (success)
            {
                participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();

                beforeStart = true;

                //pre before start action

                GameObject onlineTexture = GameObject.Find("Texture");
                byte[] data = new byte[2];
                data[0] = 9;
                data[1] = onlineTexture.GetComponent<TextureChoose>().chosenShip;
                PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
            }
            else
            {
                loading = false;
            }
        }

        /// <summary>
        /// Final teardown once the room is left. It destroys obstacles, finish and opponent avatar,
        /// disposes of the banner, resets every flag and returns to BeginState. allObstacles
        /// becomes a fresh 31-slot array so the next match starts empty.
        /// </summary>
        public void OnLeftRoom()
        {
            foreach (GameObject o in allObstacles)
            {
                Destroy(o);
            }

            bannerView.Hide();
            bannerView.Destroy();
            Destroy(End);
            Destroy(OnlinePlayerOne);
            controller.endOnline = false;
            controller.OnlineGameEnable = false;
            beforeStart = false;
            rand = 0;
            randFromOnline = 1;
            randomDone = false;
            randFromOnlineDone = false;
            isHosting = false;
            allObstacles = new GameObject[31];
            lvlloaded = false;
            numberOfSendObs = 0;
            numberOfReceiveObs = 0;
            getObstacles = true;
            PositYObstacle = 0;
            lvlloading = false;
            frame = 0;
            afterStart = false;
            IWIN = false;
            ILOOSE = false;
            randomGame = false;
            loading = false;
            OnlinePlayerReady = false;
            recived = false;
            progr = 0;
            length = 0;
            controller.OnlineGameEnable = false;
            controller.Finish = false;
            controller.endOnline = false;
            ready = false;
            manager.SwitchState(new BeginState(manager));
        }

        /// <summary>
        /// Peer joins and drops are not acted on.
        /// </summary>
        public void OnPeersConnected(string[] participantIds)
        {
            
            
        }

        public void OnPeersDisconnected(string[] participantIds)
        {
            
        }

        /// <summary>
        /// Decodes messages by phase. During setup it handles accept, obstacle, ship and ready
        /// messages, and during the race it handles quit, position, explosion and finish. Messages
        /// arriving in neither phase are ignored. The length limits keep bytes of packed floats in
        /// longer packets from matching a one-byte command tag.
        /// </summary>
        public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
        {
            // Null or empty payloads are dropped before any byte is indexed.
            if (data == null || data.Length == 0)
            {
                return;
            }

            if (beforeStart)
            {
                //if before start actions 
                // ACTION 0 -> button "Found NEW GAME!"
                if (data.Length < 2 && data[0] == 0)
                {
                    randFromOnlineDone = true;
                }
                // Obstacle message: x from bytes 0-3, y from 4-7 and z from the player. Obstacles
                // are placed in arrival order and counted up to the array length.
                if (data.Length >= 9 && data[8] == 1 && numberOfReceiveObs < allObstacles.Length)
                {
                    var xPos = new byte[4];
                    var yPos = new byte[4];

                    for (int i = 0; i <= 3; i++)
                    {
                        xPos[i] = data[i];
                        yPos[i] = data[i + 4];
                    }

                    Vector3 recievedPosition = new Vector3(BitConverter.ToSingle(xPos, 0), BitConverter.ToSingle(yPos, 0), Player.transform.position.z);

                    allObstacles[numberOfReceiveObs] = Instantiate(Obstacles, recievedPosition, Quaternion.identity) as GameObject;
                    numberOfReceiveObs++;
                }

                // Single-byte 2 cancels any pending SendObstacles invoke and advances the send
                // count, capped at the array length.
                if (data.Length < 2 && data[0]==2 )
                {
                    CancelInvoke("SendObstacles");
                    getObstacles = true; 
                    if (numberOfSendObs < allObstacles.Length)
                    {
                        numberOfSendObs++;
                    }
                }

                // The two-byte ship message from the peer's OnRoomConnected.
                if (data[0] == 9 && data.Length == 2)
                {
                    materialNumber = data[1];
                }
                if (data.Length < 2 && data[0] == 6)
                {
                    OnlinePlayerReady = true;
                }
            }

            if (afterStart)
            {
                // The opponent quit, so this peer wins.
                if (data.Length < 2 && data[0]== 7)
                {
                    IWIN = true;
                    controller.endOnline = true;
                }

                // Position packet from Send. It moves the opponent avatar to x, y at z 0 with the
                // received tilt, and sets recived, which lets StateUpdate switch on the race.
                if (data.Length >= 13 && data[12] == 3)
                {
                    var xPos = new byte[4];
                    var yPos = new byte[4];
                    var zRot = new byte[4];
                    

                    for (int i = 0; i <= 3; i++)
                    {
                        xPos[i] = data[i];
                        yPos[i] = data[i + 4];
                        zRot[i] = data[i + 8];
                    }

                   // The rotation carries only the z angle; x and y stay 0.
                   Vector3 opponentPosition, opponentRotation = new Vector3(0f, 0f, BitConverter.ToSingle(zRot, 0));
                   opponentPosition = new Vector3(BitConverter.ToSingle(xPos, 0), BitConverter.ToSingle(yPos, 0), 0f);

                   OnlinePlayerOne.rigidbody.position = opponentPosition;
                   OnlinePlayerOne.rigidbody.transform.eulerAngles = opponentRotation;
                    recived = true;
                    length = data.Length;
                }

                // Explosion from SendBang, exactly 9 bytes with tag 4; a local explosion effect is
                // spawned at that point.
                if (data.Length >= 9 && data.Length < 10 && data[8] == 4)
                {
                    var xPos = new byte[4];
                    var yPos = new byte[4];

                    for (int i = 0; i <= 3; i++)
                    {
                        xPos[i] = data[i];
                        yPos[i] = data[i + 4];
                    }

                    var bangPosition = new Vector3(BitConverter.ToSingle(xPos, 0), BitConverter.ToSingle(yPos, 0), 0f);
                    Instantiate(Bang, bangPosition, Quaternion.identity);
                }

                // The opponent reached the finish. The race ends here and counts as a loss unless
                // this peer had already won.
                if (data.Length < 5 && data[0] == 5)
                {
                    controller.endOnline = true;

                    if (!IWIN)
                    {
                        ILOOSE = true;
                    } 
                }
            }
        }
    }
}
