// Engine stand-in (not the engine): WWW and WWWForm doing real HTTP (GET, or POST of the form) in the
// background; the game polls isDone and error each frame. Each read of texture makes a new texture, as the
// engine's does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		volatile string mError;
		byte[] bytes;

		public readonly string url;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage res = form == null
						? await client.GetAsync(url, cancel.Token)
						: await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
					byte[] body = await res.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!res.IsSuccessStatusCode) mError = (int)res.StatusCode + " " + res.ReasonPhrase;
					bytes = body;
				}
				catch (Exception e) { if (!cancel.IsCancellationRequested) mError = e.Message; }
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public string error { get { return mError; } }
		public string text { get { return done && bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : ""; } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (done) t.LoadImage(bytes);
				return t;
			}
		}
		public void Dispose() { cancel.Cancel(); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}
}
