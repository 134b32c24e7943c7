/*
 * Shows progress as a 12 by 19 grid of cells, filling one cell per OnScoreChanged call and snaking
 * from the top row down. When the grid is full, filling restarts at the top in the next palette
 * color. Each new color plays a sound, recolors the timer bars and raises spawn difficulty. The
 * score helpers assume the same 228 points per color as the grid.
 */
using UnityEngine;

public class ScoreDisplayer : MonoBehaviour {

	public GameObject scoreObjectPrefab;

	ScoreObject[,] scoreObjects;

	Color currentColor = Color.red;

	int gridWidth, gridHeight;

	float objectSize = 0.5f;

	int scorePerColor;

	int xIndex, yIndex;

	bool oddRow;

	public Color[] colors;

	public Color[] textColors;

	public string[] colorNames;

	int colorIndex;

	int colorLoops;

	public AudioClip newColorSound;

	bool isFaded = false;

	void Awake () {
		isFaded = false;
		float topBarHeight = 0.2f;
		gridWidth = 12;
		gridHeight = 19;
		// The cell size fits 19 rows into the screen height minus a 0.2 bar at top and bottom.
		objectSize = (StandardSpawnManager.screenRect.height - topBarHeight*2)/gridHeight;
		scorePerColor = gridWidth * gridHeight;

		xIndex = 0;
		yIndex = gridHeight-1;
		oddRow = false;

		float w = (gridWidth-1)*objectSize;
		float h = (gridHeight-1)*objectSize;

		scoreObjects = new ScoreObject[gridWidth, gridHeight];

		// These starts work out to -w/2 and -h/2, which centers the grid on the origin.
		float x = -StandardSpawnManager.screenRect.width/2 + (StandardSpawnManager.screenRect.width - w)/2;
		float y = -StandardSpawnManager.screenRect.height/2 + (StandardSpawnManager.screenRect.height - h)/2;

		for (int i = 0; i < gridWidth; i++) {
			for (int j = 0; j < gridHeight; j++) {
				GameObject scoreObject = Instantiate(scoreObjectPrefab);
				Transform scoreTransform = scoreObject.transform;
				scoreTransform.position = new Vector2(x + i*objectSize, y + j*objectSize);
				scoreObjects[i, j] = scoreObject.GetComponent<ScoreObject>();
			}
		}

		colorIndex = 0;
		currentColor = colors[colorIndex];
	}

	void Start () {
		Color w = DarkerColor(currentColor, 0.95f);
		TimerBars.singleton.SetColor(w);
	}

	public void OnScoreChanged () {
		ScoreObject scoreObject = scoreObjects[xIndex, yIndex];
		scoreObject.SetTargetColor(currentColor);

		// Even rows fill left to right and odd rows right to left; the end cell of a row steps one
		// row down instead of sideways, e.g. (11,18) is followed by (11,17).
		if ((xIndex == gridWidth-1 && !oddRow) || (xIndex == 0 && oddRow)) {
			yIndex--;
			oddRow = !oddRow;
			if (yIndex < 0) {
				//new color
				xIndex = 0;
				yIndex = gridHeight-1;
				oddRow = false;

				NextColor();
			}
		} else {
			if (oddRow) {
				xIndex--;
			} else {
				xIndex++;
			}
		}
	}

	void NextColor () {
		AudioSource.PlayClipAtPoint(newColorSound, Vector3.zero, 0.4f);
		colorIndex++;
		colorIndex = colorIndex % colors.Length;
		if (colorIndex == 0) {
			colorLoops ++;
		}
		currentColor = colors[colorIndex];
		Color timerColor = DarkerColor(currentColor, 0.95f);
		TimerBars.singleton.SetColor(timerColor);
		GameManager.spawnManager.DifficultyUp();
	}

	Color DarkerColor (Color c, float factor) {
		// Multiplying a Color scales alpha too, so alpha is reset to 1.
		Color darkerColor = c * factor;
		darkerColor.a = 1;
		return darkerColor;
	}

	public int ColorIndexForScore (int score) {
		return Mathf.FloorToInt((float)score / scorePerColor);
	}

	public Color TextColorForScore (int score) {
		return textColors[ColorIndexForScore(score)%colors.Length];
	}

	/// <summary>
	/// e.g. with 5 colors, score 1368 is color 6, giving colorNames[1] plus one '+'.
	/// </summary>
	public string ColorNameForScore (int score) {
		int colorIndex = ColorIndexForScore(score);
		string baseName = colorNames[colorIndex%colors.Length];
		int count = Mathf.FloorToInt((float)colorIndex/colors.Length);
		for (int i = 0; i < count; i++) {
			baseName += "+";
		}
		return baseName;
	}

	public void Fade(bool fade) {
		// Cells are only updated when the faded state actually changes.
		if (fade != isFaded) {
			isFaded = fade;
			for (int i = 0; i < gridWidth; i++) {
				for (int j = 0; j < gridHeight; j++) {
					ScoreObject scoreObject = scoreObjects[i, j];
					scoreObject.Fade(fade);
				}
			}
		}
	}

}
