// Stand-in for the Unity engine's WWW, WWWForm and AndroidJavaObject. WWW sends a real HTTP POST in
// the background through the machine's client (Mono honours http_proxy). There is no Java VM here:
// AndroidJavaObject's calls throw.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine {
	public class WWWForm {
		readonly List<string> fields = new List<string>();
		public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.ToArray())); } }
	}

	public class WWW {
		volatile bool done;
		volatile string failure;
		byte[] body = new byte[0];

		public WWW(string url, WWWForm form) {
			byte[] payload = form.data;
			Thread t = new Thread(() => {
				try {
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					using (Stream s = request.GetRequestStream()) s.Write(payload, 0, payload.Length);
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					using (MemoryStream m = new MemoryStream()) {
						response.GetResponseStream().CopyTo(m);
						body = m.ToArray();
					}
				} catch (WebException e) {
					HttpWebResponse r = e.Response as HttpWebResponse;
					failure = r != null ? (int)r.StatusCode + " " + r.StatusDescription : e.Message;
				} catch (Exception e) {
					failure = e.Message;
				}
				done = true;
			});
			t.IsBackground = true;
			t.Start();
		}

		/// <summary>Null while the request is pending or when it succeeded.</summary>
		public string error { get { return done ? failure : null; } }
		public bool isDone { get { return done; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : string.Empty; } }
	}

	public class AndroidJavaObject {
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException("No Java VM here: " + className + "." + methodName); }
	}
}
