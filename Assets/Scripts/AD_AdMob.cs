using UnityEngine;

/// <summary>
/// 広告バナーのオブジェクト（ServerManager.AdBannerObj）に付くクラス。呼ばれるメソッドはない
/// </summary>
public class AD_AdMob : MonoBehaviour {
}
