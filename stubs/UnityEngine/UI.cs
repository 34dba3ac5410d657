// Stand-in for the Unity UI text and the three Standard Assets behaviours that the game's scripts
// only switch on and off.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour {
		public string text = string.Empty;
	}
}

namespace UnityStandardAssets.Characters.FirstPerson
{
	public class FirstPersonController : UnityEngine.MonoBehaviour { }
}

namespace UnityStandardAssets.ImageEffects
{
	public class CameraMotionBlur : UnityEngine.MonoBehaviour { }
	public class Twirl : UnityEngine.MonoBehaviour { }
}
