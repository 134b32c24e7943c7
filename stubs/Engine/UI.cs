// Stand-in for the Unity engine's UI components: they keep their values; the Player prints them.
namespace UnityEngine.UI {

	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic { }

	public class RawImage : Graphic {
		public Texture texture;
	}

	public class Button : Behaviour { }

	public class Toggle : Behaviour {
		public bool isOn;
	}

	public class Slider : Behaviour {
		public float value;
	}

	public class InputField : Behaviour {
		public string text = "";
	}
}
