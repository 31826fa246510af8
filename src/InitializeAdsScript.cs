using UnityEngine;
using UnityEngine.Advertisements;

public class InitializeAdsScript : MonoBehaviour
{
	private bool testMode=true;
	private string iosGameID="123456";
	private string androidGameID="654321";
	private string gameId="1234567";

	void Start(){
		#if UNITY_ANDROID
			gameId=androidGameID;
		#elif UNITY_IOS
			gameId=iosGameID;
		#endif
		Advertisement.Initialize(gameId,testMode);
		}

}
