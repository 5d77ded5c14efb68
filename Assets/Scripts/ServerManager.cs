/*
 * Keeps one persistent object that posts a config request at startup and polls it each frame in
 * Update through the shared www and status fields. An error, a timeout or completion each clear
 * the request, reset status to 0 and activate every child object. A finished config is saved
 * locally and applied to global settings.
 */
using UnityEngine;
using System.Collections;
using System.IO;

using System.Security.Cryptography;
using System.Text;

public class ServerManager : MonoBehaviour {

	public static ServerManager instance;
	private WWW www;
	/// <summary>
	/// 0 means idle and 1 means a request is in flight; Download refuses new requests while it is
	/// 1.
	/// </summary>
	public int status;

	private string filename;
	private string dataType;
	
	public GameObject AdBannerObj;
	public GameObject TapjoyLibObj;
	
	//server connect
	private string uid = string.Empty;
	private string pass = string.Empty;
	private string device = string.Empty;
	private string time = string.Empty;

    public float waitTimer;
    public float waitTime;

    public string serverErrorMes = "The network connection has been interrupted, you need to reload the page.\n\nこのアプリはネットワークに接続する必要があります。\nネットワーク環境をお確かめの上、\nアプリを再起動してください。";

	//SS
	private string sKy = "REPLACE_WITH_32_CHAR_KEY_VALUE__";
	private string sIV = "REPLACE_WITH_32_CHAR_IV_VALUE___";

	/// <summary>
	/// A second instance destroys itself, so only the first survives scene loads.
	/// </summary>
	void Awake () {
		if (instance != null)  {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
		
		status = 0;
		uid = SystemInfo.deviceUniqueIdentifier;
		pass = EncryptRJ256(sKy, sIV, uid); //キー、初期化ベクトル、暗号化する値、
		device = SystemInfo.operatingSystem;
		StartCoroutine(Init());
	}

	public IEnumerator Init(){
		Download(VelriNex.Server.AMS_DOWNLOAD, VelriNex.App.confFileName, "conf", 5.0f);

		//ダウンロードが終了するまで待つ
		while(status != 0){
			yield return null;
		}
	}

	private void NextRoutine(){
		foreach(Transform ch in transform){
			ch.gameObject.SetActive(true);
		}
	}

	void Update () {
		if(status == 0){
			return;
		}

		// A failed request still activates the children, so failure does not leave them inactive.
		if(www.error != null){
			www = null;
			
			status = 0;
			NextRoutine();
			return;
		}

		//通信timeout
		waitTimer += Time.deltaTime;
		// With a wait of 5.0, the request is abandoned on the first frame after roughly five
		// seconds have accumulated.
		if(waitTimer > waitTime){
			www = null;
			
			status = 0;
			NextRoutine();
			return;
		}
		
		if(www.isDone){
			Debug.Log("Download Success : " + filename);

			if(dataType == "conf"){
				File.WriteAllText(Application.persistentDataPath + "/" + filename, www.text);
				Debug.Log(www.text);
				VelriNex.App.Init();

				VelriNex.Server.SetBind();

				//広告挟み込み
				AdBannerObj.SetActive(true);
				// Any value other than exactly "1" clears immortal.
				if(VelriNex.Server.GetBind("is_muteki") == "1"){
					VelriNex.Global.immortal = true;
				}else{
					VelriNex.Global.immortal = false;
				}
				// If parsing fails, interstitialCnt keeps its value.
				int cnt;
				if(int.TryParse(VelriNex.Server.GetBind("interstitial_cnt"), out cnt)){
					VelriNex.App.interstitialCnt = cnt;
				}
			}

			www = null;

			status = 0;
			NextRoutine();
			return;
		}
	}
	
	public bool Download(string url, string name, string type, float wait){
		// Returns false without touching the request already in flight.
		if(status == 1){
			Debug.Log("Failed Downlaod : Using Other Proccess");
			return false;
		}

		Debug.Log(Application.persistentDataPath + "/" + name);
		// Non-config files already saved locally are not downloaded again, while config is always
		// requested.
		if(type != "conf" && File.Exists(Application.persistentDataPath + "/" + name)){
			status = 0;
			return true;
		}

		WWWForm form = new WWWForm();
        form.AddField("appname", VelriNex.App.name);
		form.AddField("filename", name);
		form.AddField("datatype", type);
		form.AddField("platform", "Android");

		www = new WWW(url, form);
		filename = name;
		dataType = type;
		status = 1;

		waitTimer = 0;
		waitTime = wait;
		return true;
	}

	void OnApplicationQuit () {
		Debug.Log("お疲れさまです.");
	}

	//暗号化メソッド , keyは32ケタ, ivは(init vectorのことらしい)32ケタ
	public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt){
		var rijndael = new RijndaelManaged ();						//メソッドを使用

		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = 256;										//ビット数はここで変更
		rijndael.BlockSize = 256;			

		byte[] keyBytes = Encoding.UTF8.GetBytes (prm_key);
		byte[] ivBytes = Encoding.UTF8.GetBytes (prm_iv);

		//実行
		var encryptor = rijndael.CreateEncryptor (keyBytes, ivBytes);
		var memoryStream = new MemoryStream();
		var cryptoStream = new CryptoStream (
				memoryStream,											//この２行は
				encryptor,												//常套句で
				CryptoStreamMode.Write);								//問題ないです

		var plainBytes = Encoding.UTF8.GetBytes (prm_text_to_encrypt);
		cryptoStream.Write (plainBytes, 0, plainBytes.Length);
		cryptoStream.FlushFinalBlock ();

		var encryptBytes = memoryStream.ToArray ();

		return System.Convert.ToBase64String (encryptBytes);			//暗号化した文字を返す
	}
}
