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
		public bool isDone { get { return done; } }
		public string error { get; private set; }
		public string text { get; private set; }

		public override bool keepWaiting { get { return !done; } }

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
		}
	}
}
