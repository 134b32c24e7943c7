// Stand-in for the feedback web server: prints each posted feedback and its email, answers 200 "ok".
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

class Program {
	static int Main(string[] args) {
		if (args.Length < 1) {
			Console.Error.WriteLine("usage: FeedbackServer PORT");
			return 1;
		}

		string prefix = "http://127.0.0.1:" + args[0] + "/";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("listening on " + prefix);

		while (true) {
			HttpListenerContext context = listener.GetContext();
			HttpListenerRequest request = context.Request;
			int status = 405;
			string answer = "POST only";

			if (request.HttpMethod == "POST") {
				string body;
				using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding)) {
					body = reader.ReadToEnd();
				}
				NameValueCollection fields = HttpUtility.ParseQueryString(body);
				Console.WriteLine("Feedback from " + fields["email"] + ": " + fields["feedback"]);
				status = 200;
				answer = "ok";
			}

			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
