/*
 * Runs an online match over Google Play Games real-time rooms. The menu creates, joins or
 * quick-matches a room, and OnRoomConnected then opens a ready-up screen. Once the local Start
 * press and a peer's ready message are both in, one device is picked to generate 31 obstacles and
 * stream their X positions to the others. Every message is a byte array whose type is a single
 * marker byte: [0] pick, [2] ready, X float plus 3 at index 4 for an obstacle, [4] layout
 * received, X/Y/angle floats plus 5 at index 12 for a position, X/Y plus 6 at index 8 for an
 * explosion, [7] someone won, and [8, id] ship. StateUpdate steps through the phases frame by
 * frame using counters, ShowIt draws the matching screen, and OnRealTimeMessageReceived sets the
 * flags they read. EndTheGame resets every field and leaves the room.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using Assets.Code.Interfaces;
namespace Assets.Code.States
{
    /// <summary>
    /// Serves both as a screen state that StateManager calls through StateUpdate and ShowIt, and as
    /// the listener the plugin calls back for room and message events, so network callbacks and
    /// per-frame code share the fields below.
    /// </summary>
    public class OnlinePlayState : MonoBehaviour, IStateBase, RealTimeMultiplayerListener
    {
        private StateManager manager;
        private GameObject player;
        private GameObject OnlinePlayer1;
        /// <summary>
        /// Set from the connected participant count; the ready screen draws one texture for 1, two
        /// textures for 2, and none for any other count.
        /// </summary>
        private int numberOfPlayers = 1;
        private PlayerControl SendController;
        private GUISkin gameSkin;
        private GUIStyle menuStyle;
        private GUIStyle scoreStyle;
        /// <summary>
        /// Phase flags: menu when gameStart and prestart are both false, ready-up while prestart is
        /// set, match once gameStart is set.
        /// </summary>
        private bool gameStart = false;
        private bool prestart = false;
        private bool playerReady = false;
        private bool onlinePlayer1Ready = false;
        /// <summary>
        /// Frame counter shared by obstacle streaming (fires every 20 frames) and position sending
        /// (fires every 10), reset to 0 each time it fires.
        /// </summary>
        private byte checkFrame = 0;
        private GameObject OnlinePlayer;
        private GameObject Obstacles;
        private float OnX = 0;
        private float polucperem = 11f;
        /// <summary>
        /// Counts received pick messages; any value above zero makes this device the obstacle
        /// generator.
        /// </summary>
        private byte choose = 0;
        private bool loadlvl = false;
        /// <summary>
        /// Y for the next received obstacle, starting at 6 and stepping by 6 so it matches the
        /// 6*(i+1) that CreateLevel uses.
        /// </summary>
        private int YObs = 6;
        private List<GameObject> ListObstacles = new List<GameObject>();
        private List<Participant> participants = new List<Participant>();
        //test var
        private byte NumberOfLoad = 0;
        private string checkingServer = String.Empty;
        /// <summary>
        /// Set when a peer reports [4], meaning it has placed all 31 streamed obstacles.
        /// </summary>
        private bool OnlinePlayer1Loadlvl = false;
        /// <summary>
        /// Index of the next obstacle to stream; streaming stops once it reaches
        /// ListObstacles.Count.
        /// </summary>
        private int schetchik = 0;
        //NetWork
        private string[] Table = new string[] { "0", "0", "0", "0" };
        private byte mine = 0;
        /// <summary>
        /// Scene explosion object that is cloned at the coordinates of each received explosion
        /// packet.
        /// </summary>
        private GameObject Bang;
        /// <summary>
        /// Makes sure the pick message goes out only once per match.
        /// </summary>
        private bool sended = false;
        /// <summary>
        /// True only after CreateLevel has built exactly 31 obstacles.
        /// </summary>
        private bool lvlloaded = false;
        /// <summary>
        /// Spawn points at x -2 and x +2, keeping the Player's Y and Z as they were at
        /// construction.
        /// </summary>
        private Vector3 spawnPosition1;
        private Vector3 spawnPosition2;

        /// <summary>
        /// With 1 to 3 opponents, a room holds 2 to 4 players.
        /// </summary>
        private const int MinOpponents = 1;
        private const int MaxOpponents = 3;
        private const int GameVariant = 0;
        private bool EndGame = false;
        private bool IWIN = false;
        //TextureLoading
        private GameObject OnlineTexture;
        private OnlineTextureChange onlineTextureChange;
        private byte ship = 0;
        private bool sendship = false;
        private bool inLoading = false;
        /// <summary>
        /// Counts frames before the pick message goes out.
        /// </summary>
        private byte sch = 0;
        private Texture FstPlayerTexture;
        private Texture ScPlayerTexture;
        /// <summary>
        /// Loads the skin, prefabs and player textures, finds the scene Player and its
        /// PlayerControl, derives the spawn points, and activates the Play Games platform so the
        /// later PlayGamesPlatform.Instance calls have a platform to use.
        /// </summary>
        public OnlinePlayState(StateManager managerRef)
        {
            manager = managerRef;
            Debug.Log("bestONLINEPLAY EVER");
            gameSkin = Resources.Load("GameSkin") as GUISkin;
            Obstacles = Resources.Load("Obstacle") as GameObject;
            player = GameObject.Find("Player");
            spawnPosition1 = new Vector3(-2, this.player.transform.position.y, this.player.transform.position.z);
            spawnPosition2 = new Vector3(+2, this.player.transform.position.y, this.player.transform.position.z);
            Bang = GameObject.Find("ShockWaveExplosion");
            SendController = player.GetComponent<PlayerControl>();
            OnlinePlayer = Resources.Load("OnlinePlayer") as GameObject;
            FstPlayerTexture = Resources.Load("FSTPLAYER") as Texture;
            ScPlayerTexture = Resources.Load("SKNDPLAYER") as Texture;
            PlayGamesPlatform.Activate();
        }

        public void StateUpdate()
        {
            // Ready-up work once this player and a peer are both ready; the steps below spread
            // over many frames.
            if (prestart && playerReady && onlinePlayer1Ready)
            {
                inLoading = true;
                if (!sended)
                {
                    sch++;
                    // Waits 20 frames, then reliably sends a single zero byte (a new byte array is
                    // zero-filled) to one participant picked at random; the receiver counts it in
                    // choose and becomes the generator.
                    if (sch >= 20)
                    {
                        int n = UnityEngine.Random.Range(0, participants.Count);
                        byte[] z = new byte[1];
                        PlayGamesPlatform.Instance.RealTime.SendMessage(true, participants[n].ParticipantId, z);
                        sended = true;
                        sch = 0;
                    }
                }

                // Only a device that received a pick builds the layout, and loadlvl keeps that to
                // a single build.
                if (choose > 0 && loadlvl == false)
                {
                    CreateLevel();
                    checkingServer = "true";
                    loadlvl = true;

                }
                // Streams one obstacle X every 20 frames, so 31 obstacles take about 620 frames;
                // each is sent reliably so it counts toward the receiver's 31.
                if (loadlvl == true && lvlloaded == true && schetchik < ListObstacles.Count)
                {
                    checkFrame++;
                    if (checkFrame >= 20)
                    {
                        byte[] ObsX = BitConverter.GetBytes(this.ListObstacles[schetchik].transform.position.x);
                        // GetBytes gives 4 bytes for a float; the added fifth byte holds marker 3,
                        // which receivers check at index 4.
                        System.Array.Resize(ref ObsX, 5);
                        ObsX[4] = 3;
                        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, ObsX);
                        checkFrame = 0;
                        schetchik++;
                    }
                }
                // The generator starts when a peer reports [4]; a receiver starts itself once it
                // has placed all 31 obstacles.
                if (OnlinePlayer1Loadlvl == true || NumberOfLoad == 31)
                {
                    prestart = false;
                    Participant self = PlayGamesPlatform.Instance.RealTime.GetSelf();
                    // The spawn slot comes from this device's index in the connected list: index 0
                    // goes to x -2 and index 1 to x +2, while indices 2 and 3 stay at the origin
                    // where they were parked.
                    for (int i = 0; i <= participants.Count - 1; i++)
                    {
                        if (participants[i].ParticipantId == self.ParticipantId)
                        {
                            switch (i)
                            {
                                case 0:
                                    player.transform.position = this.spawnPosition1;
                                    break;
                                case 1:
                                    player.transform.position = this.spawnPosition2;
                                    break;
                            }
                        }
                    }
                    inLoading = false;
                    gameStart = true;
                    SendController.OnlineGameEnable = true;
                }

            }
            // Until the match starts, the player is pinned to the origin with zero rotation every
            // frame.
            if (!gameStart)
            {
                this.player.rigidbody.transform.position = Vector3.zero; //0 0 0
                this.player.rigidbody.transform.rotation = Quaternion.identity; // угол 0 0 0
            }

            if (gameStart)
            {
                // Position goes out every 10 frames without the reliable flag; each packet carries
                // the full position, so a newer packet replaces any that was lost.
                checkFrame++;
                if (checkFrame >= 10)
                {
                    Send();
                    checkFrame = 0;
                }
                // PlayerControl raises OnlineBangCall and puts the coordinates in OnlineBang. The
                // 9-byte packet is X in bytes 0-3, Y in bytes 4-7 and marker 6, and clearing the
                // flag sends each explosion once.
                if (SendController.OnlineBangCall)
                {
                    bool reliable = false;
                    byte[] BangX = BitConverter.GetBytes(this.SendController.OnlineBang.x);
                    byte[] BangY = BitConverter.GetBytes(this.SendController.OnlineBang.y);
                    byte[] IdentifierBang = new byte[9];
                    for (int i = 0; i <= 3; i++)
                    {
                        IdentifierBang[i] = BangX[i];
                        IdentifierBang[i + 4] = BangY[i];
                    }
                    IdentifierBang[8] = 6;
                    PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, IdentifierBang);
                    SendController.OnlineBangCall = false;
                }
                // Winning means playerScore has reached 31 (31 - 31 == 0). The reliable [7] makes
                // every peer set EndGame with IWIN false, and setting EndGame here keeps this
                // block from running again.
                if (31 - this.SendController.playerScore == 0 && this.EndGame == false)
                {
                    IWIN = true;
                    byte[] n = new byte[1];
                    n[0] = 7;
                    PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, n);
                    EndGame = true;
                }
                // EndTheGame is scheduled 4 seconds later, so the win or lose text stays on screen
                // until then.
                if (this.EndGame == true && !IsInvoking("EndTheGame"))
                {
                    Invoke("EndTheGame", 4f);
                }
            }

        }
        /// <summary>
        /// Builds 31 obstacles (i from 0 to 30) at a random X in [6, 10.1) and Y of 6, 12, … 186;
        /// for example i = 2 gives Y 18. Receivers rebuild the same Y pattern from YObs, so only X
        /// has to be sent.
        /// </summary>
        private void CreateLevel()
        {
            for (int i = 0; i <= 30; i++)
            {
                //Обстаклы создаются
                Vector3 obstaclePos = new Vector3(UnityEngine.Random.Range(6f, 10.1f), 6f * (i + 1), 0f);

                ListObstacles.Add(Instantiate(Obstacles, obstaclePos, Quaternion.identity) as GameObject);
                Debug.Log(ListObstacles.Count);

            }
            if (ListObstacles.Count == 31) { lvlloaded = true; }
        }
        /// <summary>
        /// Packs X, Y and the Z rotation as three 4-byte floats at offsets 0, 4 and 8, grows the
        /// array to 13 bytes and puts marker 5 last; the receiver unpacks it at the same offsets.
        /// </summary>
        private void Send()
        {
            bool reliable = false;
            byte[] currentPlayerX = BitConverter.GetBytes(this.player.rigidbody.position.x); //координата  X
            byte[] currentPlayerY = BitConverter.GetBytes(this.player.rigidbody.position.y); //координата  Y
            byte[] currentPlayerAngle = BitConverter.GetBytes(this.player.transform.rotation.eulerAngles.z); //угол
            byte[] Identifier = new byte[12];
            for (int i = 0; i <= 3; i++)
            {
                Identifier[i] = currentPlayerX[i];
                Identifier[i + 4] = currentPlayerY[i];
                Identifier[i + 8] = currentPlayerAngle[i];
            }
            System.Array.Resize(ref Identifier, 13);
            Identifier[12] = 5;
            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, Identifier);
        }
        /// <summary>
        /// Draws according to phase: room buttons before a room exists, the Start button and player
        /// textures during ready-up, the remaining count or the result during the match, plus a
        /// loading label whenever inLoading is set.
        /// </summary>
        public void ShowIt()
        {
            if (gameStart == false)
            {
                if (prestart == false)
                {
                    // The menuStyle built here is reused later by the ready-up labels and the
                    // loading label.
                    GUI.skin = this.gameSkin;
                    this.menuStyle = new GUIStyle();
                    this.menuStyle.fontSize = 32;
                    this.menuStyle.normal.textColor = Color.white;
                    this.menuStyle.alignment = TextAnchor.MiddleCenter;

                    //button Create
                    if (GUI.Button(new Rect(50, 50, 400, 200), "Create Game", this.menuStyle))
                    {
                        // Each room button passes this object to the plugin as the listener, so
                        // OnRoomConnected and the message callbacks receive the outcome.
                        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(MinOpponents, MaxOpponents, GameVariant, this);
                        inLoading = true;
                    }
                    //button Connect
                    if (GUI.Button(new Rect(50, 460, 400, 200), "Connect Game", this.menuStyle))
                    {
                        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this);
                        inLoading = true;
                    }
                    //button Random
                    if (GUI.Button(new Rect(500, 660, 400, 200), "Random Game", this.menuStyle))
                    {
                        PlayGamesPlatform.Instance.RealTime.CreateQuickGame(MinOpponents, MaxOpponents, GameVariant, this);
                        inLoading = true;
                    }
                    if (GUI.Button(new Rect(500, 960, 400, 200), "Back", this.menuStyle))
                    {
                        this.manager.SwitchState(new BeginState(this.manager));
                    }
                }
                if (prestart == true)
                {
                    if (GUI.Button(new Rect(500, 660, 400, 200), "Start", this.menuStyle))
                    {
                        // Marks this player ready and tells every peer with a reliable [2].
                        playerReady = true;
                        //Identifier
                        byte[] PlayerAccept = new byte[1];
                        PlayerAccept[0] = 2; //2 == onlinePLayer123Ready
                        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, PlayerAccept); //отсылаем что этот типо готов
                    }

                    GUI.Label(new Rect(100, 360, 400, 200), playerReady.ToString(), this.menuStyle);
                    GUI.Label(new Rect(100, 360, 400, 200), onlinePlayer1Ready.ToString(), this.menuStyle);
                    switch (numberOfPlayers)
                    {
                        case 1:
                            GUI.DrawTexture(new Rect(100, 200, 600, 110), this.FstPlayerTexture, ScaleMode.StretchToFill, true, 10);
                            break;
                        case 2:
                            GUI.DrawTexture(new Rect(100, 200, 600, 110), this.FstPlayerTexture, ScaleMode.StretchToFill, true, 10);
                            GUI.DrawTexture(new Rect(100, 460, 600, 110), this.ScPlayerTexture, ScaleMode.StretchToFill, true, 10);
                            break;
                    }
                    if (playerReady && onlinePlayer1Ready)
                    {
                        // Shows how many picks and obstacles this device has counted; for example
                        // Nl 31 once the full layout has arrived.
                        GUI.Label(new Rect(300, 360, 400, 200), "Nch " + choose.ToString(), this.menuStyle);
                        GUI.Label(new Rect(500, 360, 400, 200), "Nl " + NumberOfLoad.ToString(), this.menuStyle);
                    }
                }
            }
            if (gameStart == true)
            {
                if (!EndGame)
                {
                    GUI.skin = this.gameSkin;
                    scoreStyle = new GUIStyle();
                    scoreStyle.alignment = TextAnchor.MiddleCenter;
                    scoreStyle.normal.textColor = Color.white;
                    scoreStyle.fontSize = 104;
                    // Shows the points still needed to win; with playerScore 12 it reads 19.
                    GUI.Label(new Rect(0, 150, 1080, 200), (31 - SendController.playerScore).ToString(), this.scoreStyle);

                }

                //lose/loose condition
                if (EndGame)
                {
                    if (IWIN == true)
                    {
                        GUI.Label(new Rect(500, 660, 400, 200), "YOU WIN", this.scoreStyle);
                    }
                    if (IWIN == false)
                    {
                        GUI.Label(new Rect(500, 660, 400, 200), "YOU FAIL", this.scoreStyle);
                    }
                }
            }
            if (inLoading == true)
            {
                //loading stuff
                GUI.Label(new Rect(340, 1100, 400, 200), "...loading...", this.menuStyle);

            }
        }
        /// <summary>
        /// Puts every match field back to its starting value so a new room begins from the menu
        /// phase, then leaves the room, after which the OnLeftRoom callback switches to BeginState.
        /// </summary>
        private void EndTheGame()
        {
            gameStart = false;
            numberOfPlayers = 1;
            prestart = false;
            playerReady = false;
            onlinePlayer1Ready = false;
            checkFrame = 0;
            polucperem = 11f;
            OnX = 0;
            choose = 0;
            loadlvl = false;
            YObs = 6;
            ListObstacles = new List<GameObject>();
            participants = new List<Participant>();
            NumberOfLoad = 0;
            checkingServer = String.Empty;
            OnlinePlayer1Loadlvl = false;
            schetchik = 0;
            Table = new string[] { "0", "0", "0", "0" };
            mine = 0;
            sended = false;
            lvlloaded = false;
            EndGame = false;
            IWIN = false;
            sendship = false;
            inLoading = false;
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }

        //GPGS STUFF
        public void OnRoomSetupProgress(float progress)
        {
        }
        /// <summary>
        /// On success, stores the connected participants, whose order also decides spawn slots, and
        /// opens ready-up; on failure, returns to BeginState.
        /// </summary>
        public void OnRoomConnected(bool success)
        {
            if (success)
            {
                inLoading = false;
                prestart = true;
                participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
                numberOfPlayers = participants.Count;
            }
            else
            {
                manager.SwitchState(new BeginState(manager));
            }
        }
        public void OnLeftRoom()
        {
            manager.SwitchState(new BeginState(manager));
        }
        //не понадобилось
        public void OnPeersConnected(string[] participantIds)
        {
        }
        /// <summary>
        /// When any peer disconnects, this device leaves the room too, which ends its match.
        /// </summary>
        public void OnPeersDisconnected(string[] participantIds)
        {
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }
        /// <summary>
        /// Drops empty packets first, then dispatches by phase: ready, pick and layout messages
        /// count only during prestart, and position, explosion and win messages count only after
        /// gameStart.
        /// </summary>
        public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            if (prestart)
            {
                if (data[0] == 8 && data.Length == 2)
                {
                    // A ship message is [8, id]; only the id byte is kept.
                    ship = data[1];
                }


                if (data.Length < 2 && data[0] == 0)
                {
                    // Each single zero byte from another device's StateUpdate raises choose, and
                    // any nonzero value makes this device the generator.
                    choose++;
                }
                //accept that player1 ready
                if (data.Length < 2 && data[0] == 2)
                {
                    onlinePlayer1Ready = true;
                }
                //Comparison
                if (data.Length > 4 && data[4] == 3 && NumberOfLoad < 31)
                {
                    checkingServer = "false";
                    //координаты
                    Vector3 obstaclePos = new Vector3(BitConverter.ToSingle(data, 0), YObs, 0);
                    ListObstacles.Add(Instantiate(Obstacles, obstaclePos, Quaternion.identity) as GameObject);

                    YObs = YObs + 6;
                    NumberOfLoad++;
                    if (NumberOfLoad == 31)
                    {
                        byte[] IdentifierLoad = new byte[1];
                        IdentifierLoad[0] = 4;
                        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, IdentifierLoad);
                    }
                }
                if (data.Length < 2 && data[0] == 4)
                {
                    OnlinePlayer1Loadlvl = true;
                }
            }
            if (gameStart)
            {
                // Position packet from Send: X, Y and angle are copied from offsets 0, 4 and 8 and
                // applied to OnlinePlayer1's rigidbody.
                if (data.Length > 12 && data[12] == 5)
                {
                    byte[] X = new byte[4];
                    byte[] Y = new byte[4];
                    byte[] Angle = new byte[4];
                    for (int i = 0; i <= 3; i++)
                    {
                        X[i] = data[i];
                        Y[i] = data[i + 4];
                        Angle[i] = data[i + 8];
                    }
                    Vector3 opponentPosition;
                    Vector3 opponentRotation = new Vector3(0, 0, BitConverter.ToSingle(Angle, 0));
                    opponentPosition = new Vector3(BitConverter.ToSingle(X, 0), BitConverter.ToSingle(Y, 0), 0);
                    OnlinePlayer1.rigidbody.position = opponentPosition;
                    OnlinePlayer1.rigidbody.transform.eulerAngles = opponentRotation;
                    polucperem = BitConverter.ToSingle(data, 0);
                }
                // Explosion packet: X and Y floats are read from offsets 0 and 4, and the Bang
                // object is cloned there.
                if (data.Length == 9 && data[8] == 6)
                {
                    byte[] BX = new byte[4];
                    byte[] BY = new byte[4];
                    for (int i = 0; i <= 3; i++)
                    {
                        BX[i] = data[i];
                        BY[i] = data[i + 4];
                    }
                    Vector3 bangPosition = new Vector3(BitConverter.ToSingle(BX, 0), BitConverter.ToSingle(BY, 0), 0);
                    Instantiate(Bang, bangPosition, Quaternion.identity);
                }
                //retunr to main menu
                if (data.Length < 2 && data[0] == 7)
                {
                    EndGame = true;
                }
            }
        }
    }
}
