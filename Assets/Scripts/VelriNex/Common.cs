/*
 * Shared static state and helpers for the game: data structs, a capped decimal power, prefab and
 * sprite loading, and two comma-separated key-value text stores in the persistent data path.
 * App.Init sets the config path, has Server.SetBind read that file into bind, then User.Init loads
 * savedata.txt. User's getters and setters need that load first, because savedata is only created
 * in Load. Global fixes a 480 by 800 pixel base layout and picks test or release server paths in
 * SetConfig.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.IO;
using System;
using System.Collections.Generic;



namespace VelriNex {
    public struct TextData {
        public string mes;
        public Vector3 pos;
        public Color color;
    }
    public struct SpriteData {
        public Sprite sprite;
        public Vector3 pos;
        public Color color;
    }

	public static class Math
	{
		/// <summary>
		/// Raises x to n by squaring. An odd n multiplies x into pow and steps n down, and an even
		/// n squares x and halves n. For x=2, n=5: pow=2, n=4; x=4, n=2; x=16, n=1; pow=32, n=0.
		/// n=0 returns 1.
		/// </summary>
		public static decimal Pow(decimal x, ulong n)
		{
			decimal pow = 1;
			try
			{
				while (n > 0)
				{
					if (n % 2 != 0)
					{
						pow *= x;
						n--;
					}
					else
					{
						x = x * x;
						n >>= 1;
					}
					// Only pow is checked against the cap, so squaring x can overflow first; the
					// catch below covers that.
					if (pow > 999999999999999999m)
					{
						pow = 999999999999999999m;
						break;
					}
				}
			}
			catch (OverflowException)
			{
				// A product past decimal's range is far past the cap too.
				pow = 999999999999999999m;
			}
			return pow;
		}
	}

    public static class Util {
        public static Texture2D tex;
        public static Vector2 center = new Vector2(0.5f,0.5f);

		/// <summary>
		/// Loads a prefab from a Resources path, then instantiates, renames and parents it. A
		/// missing prefab is logged and null is returned.
		/// </summary>
		public static GameObject CreateGameObject(string path,string name,Transform parent){
			GameObject prefab = Resources.Load<GameObject>(path);

			if(prefab==null){
				Debug.Log("Not Found Prefab :" + path);
				return prefab;
			}

			GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
			obj.name = name;
			obj.transform.parent = parent;
			return obj;
		}
       
		/// <summary>
		/// Reads an image from the persistent data path into the one shared tex and wraps it in a
		/// sprite. Every returned sprite shares that texture, so a later call replaces the pixels
		/// under earlier sprites.
		/// </summary>
		public static Sprite GetSprite(string file,Vector2 pivot,bool isErrorResponse = true) {
			string path = Application.persistentDataPath  + "/" + file;
            Sprite sprite = null;
            if (tex == null) {
                // Made once at 16 by 16; LoadImage below resizes it to the file's image.
                tex = new Texture2D(16, 16, TextureFormat.ARGB32, false);
            }
            if (!File.Exists(path)) {
				// A missing file always returns null; with isErrorResponse set and no "999" in the
				// path, it also loads the Title scene.
				if(isErrorResponse && path.IndexOf("999")==-1){
					Debug.Log("-------------"+path);
					Debug.Log("Failed GetSprite : not found file : " + path);
					Application.LoadLevel("Title");
				}
				return null;
            }
            tex.LoadImage(File.ReadAllBytes(path));
            tex.filterMode = FilterMode.Trilinear;
            sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot);
			
			return sprite;
        }
    }
    public static class User {
        public static int chip;
        private static Dictionary<string, string> savedata;

        public static string confPath = string.Empty;
        public static string uid = string.Empty;

        public static bool isMyDevice;
        public static int hintTouchCnt;
        public static int popupReviewCnt;
        public static int popupReviewCancelCnt;
        

        /// <summary>
        /// Resets chip and isMyDevice before reading the file, so stored values come back only
        /// through GetData, not these fields.
        /// </summary>
        public static void Init() {
            uid = SystemInfo.deviceUniqueIdentifier;
            confPath = Application.persistentDataPath + "/savedata.txt";
            chip = 0;
            isMyDevice = false;
            Load();
        }
        /// <summary>
        /// Rebuilds savedata from one key,value pair per line, creating an empty file if absent.
        /// Empty keys, comma-less lines and repeated keys are skipped, and the first occurrence
        /// wins. Only the text between the first and second comma is kept, so "score,10,5" stores
        /// "10".
        /// </summary>
        public static void Load() {
            int i;
            string[] lines;
            int length;
            if (!File.Exists(confPath)) {
                File.WriteAllText(confPath, string.Empty);
            }
            string text = File.ReadAllText(confPath);
            savedata = new Dictionary<string, string>();

            lines = text.Split(new string[] { "\n" }, StringSplitOptions.None);
            length = lines.Length;
            for (i = 0; i < length; ++i) {
                string[] keyVal = lines[i].Split(new string[] { "," }, StringSplitOptions.None);
                string key = keyVal[0];
                if (key == string.Empty) {
                    continue;
                }
                if (keyVal.Length < 2) {
                    Debug.Log("Failed SetBind length:" + key);
                    continue;
                }
                if (savedata.ContainsKey(key)) {
                    Debug.Log("Failed SetBind duplicate:" + key);
                    continue;
                }
                savedata.Add(key, keyVal[1]);
            }
        }
        /// <summary>
        /// Rewrites the whole file from savedata; a value holding a comma or newline won't read
        /// back the same through Load.
        /// </summary>
        public static void Save() {
            string logStr = string.Empty;


            foreach (KeyValuePair<string, string> kv in savedata) {
                logStr += kv.Key + "," + kv.Value + "\n";
            }
           

            Debug.Log("--SAVE--");
            Debug.Log(logStr);

            File.WriteAllText(confPath, logStr);
        }

	
        /// <summary>
        /// Adds or overwrites; needs Load to have run, since savedata is null until then.
        /// </summary>
        public static void SetData(string key, string val) {
            if (savedata.ContainsKey(key)) {
                savedata[key] = val;
                return;
            }
            savedata.Add(key, val);
        }

        /// <summary>
        /// A missing key returns an empty string, the same as a stored empty value; HasKey tells
        /// them apart.
        /// </summary>
        public static string GetData(string key) {
            if (savedata.ContainsKey(key)) {
                return savedata[key];
            }
            Debug.Log("Failed GetData : " + key);
            return string.Empty;
        }

        public static bool HasKey(string key) {
            return savedata.ContainsKey(key);
        }

        /// <summary>
        /// Goes through Unity's Android Java bridge, so it works only on an Android device.
        /// </summary>
        public static string GetDeviceID()
        {
            AndroidJavaObject manager = new AndroidJavaObject("android.telephony.TelephonyManager");
            return manager.Call<string>("getDeviceId");
        }
    }
    public static class App {
        public static string name = "mogmoganimal";
        public static string displayName = "もぐもぐあにまる";
		public static string confPath = string.Empty;
		public static string confFileName = "mogmoganimal.txt";

		public static string bundleid = "jp.co.sylaria.mogmoganimal";
        public static int interstitialCnt = 5;
        public static bool isPostBoost = false;
        public static bool isBackStageRouter;

        /// <summary>
        /// confPath must be set before SetBind reads it, and User.Init runs last to load the save
        /// data.
        /// </summary>
        public static void Init() {
			App.confPath = Application.persistentDataPath + "/"+App.confFileName;
			Server.SetBind();
            User.Init();
        }
    }
    public static class Server {
        public static string AMS_UPLOAD = "http://api.example/spapp_gp/upload.php";
        public static string AMS_DOWNLOAD = "http://api.example/spapp_gp/download.php";
        public static string AMS_TIME = "http://api.example/spapp_gp/time.php";
        public static string AMS_TIMEFORMAT = "http://api.example/spapp_gp/time_format.php";
        public static string AMS_LOCAL_TO_SERVER = "http://api.example/spapp_gp/touhougekimuzu/local_to_server.php";
        public static string AMS_SERVER_TO_LOCAL = "http://api.example/spapp_gp/touhougekimuzu/server_to_local.php";
        private static Dictionary<string, string> bind;

		/// <summary>
		/// Reads App.confPath into bind in the same key,value format as User.Load, falling back to
		/// the default path when unset. Empty lines here are logged as too short rather than
		/// skipped quietly.
		/// </summary>
		public static void SetBind(){

			Debug.Log(App.confPath);
			if(App.confPath == string.Empty  || App.confPath == null){
				App.confPath = Application.persistentDataPath + "/"+App.confFileName;
			}
			if (!File.Exists(App.confPath)) {
				File.WriteAllText(App.confPath, string.Empty);
			}
         
			string str = File.ReadAllText(App.confPath);
			bind = new Dictionary<string, string>();
			int i;
			string[] lines = str.Split(new string[] { "\n" }, StringSplitOptions.None);
			int length = lines.Length;
			for (i = 0; i < length; ++i) {
				string[] keyVal = lines[i].Split(new string[] { "," }, StringSplitOptions.None);
				string key = keyVal[0];
				if(keyVal.Length < 2) {
					Debug.Log("Failed SetBind length:" + key);
					continue;
				}
				if(bind.ContainsKey(key)) {
					Debug.Log("Failed SetBind duplicate:" + key);
					continue;
				}			
				bind.Add(key, keyVal[1]);
			}			
		}


        /// <summary>
        /// Before SetBind runs, bind is created empty, so every lookup logs and returns an empty
        /// string.
        /// </summary>
        public static string GetBind(string key) {
			if(bind == null)
				bind = new Dictionary<string, string>();
            if (bind.ContainsKey(key)) {
                return bind[key];
            }
            Debug.Log("Failed GetBind : " + key);
            return string.Empty;
        }
        
    }
    public static class Global {
        public static bool isEditor = false;
        public static bool isAndroid, isIPhone;
        public static string STREAMING_PATH, RESOURCES_PATH;
        public static bool isTestMode = false;
		public static bool isHiddenAd = true;
		public static bool isSaveDataClear = false;
		public static bool immortal = false;

        /// <summary>
        /// Static initializers run in declaration order, so each derived path and screen value
        /// below needs its sources declared above it.
        /// </summary>
        public static string SERVER_PATH = "http://api.example/spapp_gp/develop";
        public static string SERVER_PATH_C = SERVER_PATH + "/Common";
        public static string SERVER_PATH_T = SERVER_PATH + "/Test";
        public static string SERVER_PATH_R = SERVER_PATH + "/Release";
		public static string SERVER_PATH_TC = SERVER_PATH_T + "/Common";
		public static string SERVER_PATH_RC = SERVER_PATH_R + "/Common";
		public static string SERVER_PATH_TP = SERVER_PATH_T + "/Android";
        public static string SERVER_PATH_RP = SERVER_PATH_R + "/Android";
        public static string SC = string.Empty;
		public static string SP = string.Empty;

        public static float BaseScreenWidth = 480f;
        public static float BaseScreenHeight = 800f;
        public static float PixelToUnits = 100f;
		
        /// <summary>
        /// At 480 by 800 pixels and 100 pixels per unit, the top-left corner is x = -2.4, y = 4
        /// world units.
        /// </summary>
        public static float BaseTopLeftX = -(BaseScreenWidth*0.5f/PixelToUnits);
        public static float BaseTopLeftY = BaseScreenHeight*0.5f/PixelToUnits;

        public static float TopZ = -100f;
        public static float BottomZ = 100f;
        
        /// <summary>
        /// Test mode picks the Test common and Android paths, otherwise the Release ones; SC and SP
        /// stay empty until this runs.
        /// </summary>
        public static void SetConfig(bool _isTestMode,bool _isHiddenAd,bool _isSaveDataClear)
        {
            isTestMode = _isTestMode;

            isHiddenAd = _isHiddenAd;
            isSaveDataClear = _isSaveDataClear;



            if (isTestMode)
            {
                SC = SERVER_PATH_TC;
                SP = SERVER_PATH_TP;
            }
            else
            {
                SC = SERVER_PATH_RC;
                SP = SERVER_PATH_RP;
            }



        }

        /// <summary>
        /// Sets the platform flags to Android whatever the running platform, and records the
        /// resources and streaming asset paths.
        /// </summary>
        public static void Init() {
            RESOURCES_PATH = Application.dataPath+"/Resources/";
            isEditor = false;
            isAndroid = true;
            isIPhone = false;
            STREAMING_PATH = Application.streamingAssetsPath;
        }
    }
}
