/*
 * Keeps one persistent game manager that runs the current screen state: Update and OnGUI forward
 * to the active IStateBase, which starts as BeginState and is replaced through SwitchState. GUI is
 * scaled from a 1080 by 1920 layout to the screen, with a rank border drawn beneath it.
 */
using UnityEngine;

public class StateManager : MonoBehaviour 
{
	// интерфейс для подключения других стадий, например Инфо , Онлайн и т.д. 
	private Assets.Code.Interfaces.IStateBase activeState;

	//Ссылка на самого себя
	private static StateManager instanceRef;

	//для установки рекордов и ачиевментов
	private  int bestScore;
	private  Texture2D border;

	// actual screen resolution
	private float actualWidth ;
	private float actualHeight;

	// native user interface resolution
	private float native_width = 1080;
	private float native_height = 1920;
	private float resolution_ratio_x;
	private float resolution_ratio_y;

	private void Awake()
	{
		//предотвращает создание другого игрового менеджера
		if (instanceRef == null) {
			// The first manager survives scene loads, and any later copy destroys itself at once,
			// so only one state runs.
			instanceRef = this;
			DontDestroyOnLoad (this.gameObject);
		} 
		else {
			DestroyImmediate (this.gameObject);
		}
	}

	
	private void Start()
	{
		//запись в игровой системе какую стадию мы запустим
		activeState = new Assets.Code.States.BeginState(this);
		actualWidth = Screen.width;
		actualHeight = Screen.height;
		// These ratios are computed once. A 720 by 1280 screen gives 0.667 on both axes, so native
		// coordinates scale to fit.
		resolution_ratio_x = actualWidth / native_width;
		resolution_ratio_y = actualHeight / native_height;
	}
	
	private void Update()
	{
		//проверка, если стадия активна, то запуск ее обновления 
		if (activeState != null)
		{
			activeState.StateUpdate();
		}
	}
	
	private void OnGUI()
	{
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(resolution_ratio_x, resolution_ratio_y, 1));

		//проверка рамок
		if (border != null)
		{
			// The border is drawn before the state's GUI so that GUI appears on top of it.
			GUI.DrawTexture(new Rect(0, 0, native_width, native_height), border);
		}

		//проверка, если стадия активна, то запуск ее отображения
		if (activeState != null)
		{
			activeState.ShowIt();
		}
	}
	
	//функция переключения стадиий (состояния)
	public void SwitchState(Assets.Code.Interfaces.IStateBase newState)
	{
		activeState = newState;
	}

	// Функция для вывода рамок, для обозначения рекддов , для отличия их от других модфикаций  
	public void DrawBorder()
	{
		// Each later test overwrites border, so the last match wins: 3 loads Gold, 6 loads Superior
		// and any other 5 or more loads Diamond. Below 1, the border is left as it was.
		bestScore = PlayerPrefs.GetInt("bestScore");

		if (bestScore >= 6 && bestScore < 7) {
			border = Resources.Load ("BorderSuperior") as Texture2D;
		}
		else if (bestScore >= 5) {
			border = Resources.Load ("BorderDiamond") as Texture2D;
		}

		if(bestScore >= 4 && bestScore < 5) {
			border = Resources.Load ("BorderPlatinum") as Texture2D;
		}

		if(bestScore >= 3 && bestScore < 4) {
			border = Resources.Load ("BorderGold") as Texture2D;
		}

		if(bestScore >= 2 && bestScore < 3 ){
			border = Resources.Load ("BorderSilver") as Texture2D;
		}

		if (bestScore >= 1 && bestScore < 2){
			border = Resources.Load ("BorderBronze") as Texture2D;
		}
	}
}
