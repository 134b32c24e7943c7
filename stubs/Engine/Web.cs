// Stand-in for the Unity engine's WWWForm and WWW: a real HTTP POST that a coroutine can yield on.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine {

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	public class WWW : CustomYieldInstruction {
		static readonly HttpClient client = new HttpClient();

		volatile bool done;
		System.Threading.ManualResetEventSlim finished = new System.Threading.ManualResetEventSlim();
		public bool isDone { get { return done; } }
		public string error { get; private set; }
		public string text { get; private set; }

		// The Player runs frames faster than real time; while a request is out, each frame lasts up to a real
		// sixtieth of a second so the answer can arrive.
		public override bool keepWaiting { get { finished.Wait(16); return !done; } }

		public WWW(string url, WWWForm form) {
			Post(url, form);
		}

		// Runs on the thread pool; done is set last so the coroutine sees error and text.
		async void Post(string url, WWWForm form) {
			try {
				using (FormUrlEncodedContent content = new FormUrlEncodedContent(form.fields))
				using (HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false)) {
					text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e) {
				error = e.Message;
			}
			done = true;
			finished.Set();
		}
	}
}
