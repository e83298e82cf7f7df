// Stand-in for Edy's Vehicle Physics: the camera controller and the player's input component, which here
// only say whether the truck takes input (the host drives it).
namespace EVP
{
	public class VehicleCameraController : UnityEngine.MonoBehaviour
	{
	}

	public class VehicleStandardInput : UnityEngine.MonoBehaviour
	{
	}
}
