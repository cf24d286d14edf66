/*
 * Wraps HttpWebRequest for GET, form POST, multipart upload and file download. All requests an
 * instance makes share one cookie container, user agent, timeout, encoding and set of stored Basic
 * credentials. Every request goes through CreateRequest, which can first rewrite https URLs to
 * http after probing each host once, then applies these settings and records the request in
 * LastRequest. POST bodies are written while the request is built, so the response is read
 * afterwards by GetResponseAsString, the silent downloader or the progress dialog. Each
 * construction also resets process-wide ServicePointManager settings in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Serialization;
using Melmevan.Forms;
using Melmevan.Events;

namespace Melmevan.Net {
	public class Xhr {
		#region ### Constants ###

		/// <summary>
		/// IsNetworkAvailable falls back to this host when no host is given.
		/// </summary>
		public static string DefaultNetworkValiableHost { get; set; } = "https://www.microsoft.com";
		/// <summary>
		/// Init applies this as the default User-Agent of each new instance.
		/// </summary>
		public const string UserAgentIE = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.0; Trident/4.0; Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)";
		/// <summary>
		/// Init sets EncodingSjis as each instance's default for decoding responses.
		/// </summary>
		public static Encoding EncodingSjis = Encoding.GetEncoding("SJIS");
		public static Encoding EncodingEucJp = Encoding.GetEncoding("euc-jp");
		public static Encoding EncodingGb2312 = Encoding.GetEncoding("gb2312");

		#endregion/////////////////////////////////////////////////
		#region ### Methods - Public ###

		/// <summary>Networkが有効か確認する。</summary>
		/// <param name="testHost">適当なホスト名</param>
		/// <returns>Networkが有効ならtrue</returns>
		public static bool IsNetworkAvailable(string testHost = "") {
			// A null or empty argument falls back to DefaultNetworkValiableHost, so the probe
			// always has a target.
			if (string.IsNullOrEmpty(testHost)) {
				testHost = DefaultNetworkValiableHost;
			}

			try	{
				HttpWebRequest req = new Xhr().CreateRequest(testHost, "GET");
				using (HttpWebResponse resp = req.GetResponse() as HttpWebResponse) {
					// Any returned status other than 404 counts as available. Connection failures,
					// timeouts and error statuses that GetResponse throws as WebException end in
					// the catch and return false.
					return resp.StatusCode != HttpStatusCode.NotFound;
				}
			} catch {
				return false;
			}
		}
		#endregion/////////////////////////////////////////////////
		#region ### Events ###

		public event EventHandler<LogEventArgs> DebugInfoRaised;
		protected void FireDebugInfo(string msg) {
			// Listeners receive the message as a Debug-level LogEventArgs; nothing is raised when
			// no handler is attached.
			DebugInfoRaised?.Invoke(this, new LogEventArgs(LogType.Debug, msg));
		}

		#endregion/////////////////////////////////////////////////
		#region ### Properties ###

		/// <summary>
		/// タイムアウト値
		/// </summary>
		public int Timeout {
		  // CreateRequest applies this number of milliseconds to each request. Init sets 60000,
		  // and 0 leaves the request's own default in place.
		  get; set;
		}

		/// <summary>
		/// 書き込み時・読み込み時のEncoding
		/// </summary>
		public Encoding Encoding {
		  // Decodes responses only; form POST bodies are written as ASCII, and upload bodies are
		  // written by a default StreamWriter.
		  get; set;
		}

		/// <summary>
		/// UserAgent
		/// </summary>
		public string UserAgent {
		  get; set;
		}

		/// <summary>
		/// クッキーを保持するためのコンテナ
		/// </summary>
		public CookieContainer CookieContainer {
		  // Every request gets this one container, so cookies set by one response are sent on
		  // later requests from the same instance.
		  get; protected set;
		}

		/// <summary>
		/// 認証情報を保持するためのコンテナ
		/// Basic認証用
		/// </summary>
		public ICredentials Credentials {
		  // A request made with a non-empty user replaces this value, and later requests made
		  // without a user reuse it.
		  get; set;
		}

		/// <summary>
		/// 最後に実行されたリクエストを取得する
		/// </summary>
		public HttpWebRequest LastRequest {
		  get; protected set;
		}

		/// <summary>
		/// httpsの通信に失敗した場合にhttpでリトライする
		/// </summary>
		public bool ShouldTryNoSsl {
			// When true, CreateRequest may rewrite an https URL to http for a host whose https
			// probe failed.
			get; set;
		}

		/// <summary>
		/// レスポンスチェッカー
		/// nullならチェックしない。
		/// trueで継続
		/// falseでexception
		/// </summary>
		public Predicate<string> PreResponseChecker {
			// Only ParseResponse consults this; a false result makes it return default(T) instead
			// of parsing.
			get; set;
		}
		#endregion/////////////////////////////////////////////////
		#region ### Constructors ###

		/// <summary>
		/// Caches the https probe result per host; it is filled on first use and a host is never
		/// probed again by this instance.
		/// </summary>
		Dictionary<string, bool> _shouldSkipSslDict = new Dictionary<string, bool>();

		/// <summary>
		/// Constructor
		/// </summary>
		public Xhr() {
			Init();
		}

		/// <summary>
		/// コンストラクタです
		/// </summary>
		/// <param name="encoding">Exchangeのときに利用するエンコーディングを表します</param>
		public Xhr(Encoding encoding) {
			// Init runs first so that the given encoding overrides the SJIS default it sets.
			Init();
			this.Encoding = encoding;
		}
		#endregion/////////////////////////////////////////////////
		#region ### Methods - Public ###

		/// <summary>
		/// URLのヘッダのみ確認する
		/// 接続エラーの真偽判定に利用
		/// </summary>
		/// <param name="url"></param>
		/// <param name="timeoutTicks">タイムアウトまでの待ち時間(ms)</param>
		/// <returns></returns>
		public static bool IsUrlAvailable(string url, int timeoutTicks = 5000) {
			// Uses a fresh instance, so no cookies or credentials from the caller are involved. It
			// performs a full GET and reads the body, and any exception means unavailable.
			var xhr = new Xhr();
			xhr.Timeout = timeoutTicks;
			try {
				xhr.DoGet(url);
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// getで内容取得
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns>取得した内容</returns>
		public virtual string DoGet(string url, string user = null, string pwd = null) {
			// Each overload fills in one default, the instance Encoding here and a discarded
			// content type next, until the last one builds the request and reads the response.
			return DoGet(url, this.Encoding, user, pwd);
		}

		public virtual string DoGet(string url, Encoding encoding, string user = null, string pwd = null) {
			return DoGet(url, encoding, out _, user, pwd);
		}
		/// <summary>
		/// getで内容取得
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="encoding">文字コード</param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns>取得した内容</returns>
		public virtual string DoGet(string url, Encoding encoding, out string contentType, string user = null, string pwd = null) {
			HttpWebRequest req = CreateRequest(url, "GET", user, pwd);
			return GetResponseAsString(req, encoding, out contentType);
		}

		/// <summary>
		/// Paramを利用して、POST通信を行う
		/// </summary>
		/// <param name="url">url</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <returns>取得した内容</returns>
		public virtual string DoPost(string url, Dictionary<string, object> postData) {
			return DoPost(url, postData, this.Encoding);
		}

		/// <summary>
		/// Paramを利用して、POST通信を行い、Xmlでデシリアライズ化する
		/// </summary>
		/// <param name="url">url</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <returns>取得した内容</returns>
		public virtual T DoPost<T>(string url, Dictionary<string, object> postData) {

			// Posts with the instance Encoding and keeps the Content-Type so that ParseResponse
			// can name it if parsing is refused.
			string res = DoPost(url, postData, this.Encoding, out string contentType);
			return ParseResponse<T>(res, contentType);
		}

		protected T ParseResponse<T>(string res, string contentType) {
			if (PreResponseChecker != null) {
				if (!PreResponseChecker(res)) {
					return default(T);
				}
			}

			// Only XML bodies are deserialized, as judged by XmlUtils.IsXml on the text; anything
			// else throws, with the Content-Type in the message.
			if (XmlUtils.IsXml(res)) {
				return XmlUtils.FromXml<T>(res);
			} else {
				throw new Exception("Unknown ContentType[" + contentType + "] to parse");
			}
		}
		/// <summary>
		/// Paramを利用して、POST通信を行う
		/// </summary>
		/// <param name="url">url</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <param name="encoding">送信時に利用する文字コード</param>
		/// <param name="user">パスワード認証が必要ならユーザー名</param>
		/// <param name="pwd">パスワード認証が必要ならパスワード</param>
		/// <returns>取得した内容</returns>
		public virtual string DoPost(string url, Dictionary<string, object> postData, Encoding encoding, string user = null, string pwd = null) {
			return DoPost(url, postData, encoding, out _, user, pwd);
		}

		/// <summary>
		/// Paramを利用して、POST通信を行う
		/// </summary>
		/// <param name="url">url</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <param name="encoding">送信時に利用する文字コード</param>
		/// <param name="user">パスワード認証が必要ならユーザー名</param>
		/// <param name="pwd">パスワード認証が必要ならパスワード</param>
		/// <returns>取得した内容</returns>
		public virtual string DoPost(string url, Dictionary<string, object> postData, Encoding encoding, out string contentType, string user = null, string pwd = null) {
			// MakePostRequest has already sent the body, so only the response remains to be read.
			HttpWebRequest req = MakePostRequest(url, postData, user, pwd);
			return GetResponseAsString(req, encoding, out contentType);
		}

		/// <summary>
		/// ファイルをダウンロードする
		/// ダイアログでプログレスを表示する
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="dstFile"></param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns>ダウンロードが成功したらtrue</returns>
		public virtual bool DownloadByGet(string url, string dstFile, string user = null, string pwd = null, bool silent = false) {
			HttpWebRequest req = CreateRequest(url, "GET", user, pwd);
			// Silent mode writes the file directly and reports true; failures surface as
			// exceptions rather than as false.
			if (silent) {
				this.DoDownloadSilent(req, dstFile);
				return true;
			} else {
				// The dialog receives the prepared request and the target path; only
				// DialogResult.OK counts as success.
				var dialog = new XhrDownloadFileForm(req, dstFile);
				if (dialog.ShowDialog() != DialogResult.OK) {
					return false;
				} else {
					return true;
				}
			}
		}

		/// <summary>
		/// ファイルをダウンロードする
		/// ダイアログでプログレスを表示する
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <param name="dstFile"></param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns>ダウンロードが成功したらtrue</returns>
		public virtual bool DownloadByPost(string url, Dictionary<string, object> postData, string dstFile, string user = null, string pwd = null, bool silent = false) {
			HttpWebRequest req = MakePostRequest(url, postData, user, pwd);
			if (silent) {
				this.DoDownloadSilent(req, dstFile);
				return true;
			} else {
				var dialog = new XhrDownloadFileForm(req, dstFile);
				// The cursor in effect before the dialog is restored however the dialog ends.
				var cursor = Cursor.Current;
				try {
					if (dialog.ShowDialog() != DialogResult.OK) {
						return false;
					} else {
						return true;
					}
				} finally {
					Cursor.Current = cursor;
				}
			}
		}

		/// <summary>
		/// ファイルアップロードを行う
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="filenames">存在するファイル名</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns>レスポンスを文字で返す</returns>
		public virtual string DoUpload(string url, Dictionary<string, string> filenames, Dictionary<string, object> postData, string user = null, string pwd = null) {
			return DoUpload(url, filenames, postData, this.Encoding, user, pwd);
		}

		/// <summary>
		/// ファイルアップロードを行う
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="filenames">存在するファイル名</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <param name="encoding">エンコーディング</param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns>レスポンスを文字で返す</returns>
		public virtual string DoUpload(string url, Dictionary<string, string> filenames, Dictionary<string, object> postData, Encoding encoding, string user = null, string pwd = null) {
			HttpWebRequest req = CreateRequest(url, "POST", user, pwd);

			// The boundary is the tick count as a decimal string, so it changes between calls made
			// at different times.
			var boundary = Environment.TickCount.ToString();
			req.ContentType = "multipart/form-data; boundary=" + boundary;
			// Disposing the writer also closes the request stream, so the whole body is written
			// before the response is requested.
			using (var reqStream = req.GetRequestStream()) {
				using (var writer = new StreamWriter(reqStream)) {
					// POST値書き込み
					foreach (var key in postData.Keys) {
						// Each field becomes a part made of CRLF, the --boundary line, a
						// Content-Disposition header, a blank line, and the value's ToString text.
						writer.Write("\r\n--" + boundary + "\r\nContent-Disposition: "
						  + string.Format("form-data; name=\"{0}\"\r\n\r\n{1}", key, postData[key]));
					}

					// ファイル添付
					foreach (var key in filenames.Keys) {
						string filename = filenames[key];
						// Files that don't exist are skipped without any error.
						if (File.Exists(filename)) {
							writer.Write("\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"; filename=\"" + Path.GetFileName(filename) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
							// The flush pushes the buffered part header out before the file bytes
							// are copied directly onto the underlying stream, which keeps header
							// and content in order.
							writer.Flush();
							using (FileStream stream = File.OpenRead(filename)) {
								stream.CopyTo(reqStream);
							}
						}
					}
					// The closing --boundary-- delimiter ends the multipart body.
					writer.Write("\r\n--" + boundary + "--\r\n");
					writer.Flush();
				}
			}
			return this.GetResponseAsString(req, encoding);
		}
		#endregion/////////////////////////////////////////////////
		#region ### Methods - Protected ###

		protected virtual void DoDownloadSilent(HttpWebRequest req, string dstFile) {
			HttpWebResponse resp = null;
			try {
				resp = req.GetResponse() as HttpWebResponse;

				// The destination directory goes to IOUtils.PrepareFolder before the file is
				// opened, and FileMode.Create overwrites any existing file.
				IOUtils.PrepareFolder(Path.GetDirectoryName(dstFile));
				using (FileStream fs = new FileStream(dstFile, FileMode.Create, FileAccess.Write)) {
					byte[] buf = new byte[4096];
					using (var stream = resp.GetResponseStream()) {
						while (true) {
							// Copies the body in 4096-byte blocks until Read returns 0. Returning
							// from inside the using blocks still closes both streams, and finally
							// then closes the response.
							int size = stream.Read(buf, 0, buf.Length);

							// サイズが0になったらダウンロードは終了
							if (0 == size) {
								return;
							}

							fs.Write(buf, 0, size);
						}
					}
				}
			} finally {
				if (resp != null) {
					resp.Close();
				}
			}
		}
		/// <summary>
		/// リクエストオブジェクトを作る
		/// </summary>
		/// <param name="url">url</param>
		/// <param name="postData">名前と値をセットにしたパラメータ</param>
		/// <param name="user">パスワード認証が必要ならユーザー名</param>
		/// <param name="pwd">パスワード認証が必要ならパスワード</param>
		/// <returns>作られたリクエスト</returns>
		protected virtual HttpWebRequest MakePostRequest(string url, Dictionary<string, object> postData, string user, string pwd) {
			// Builds key=value& pairs; for example, {a: [x, y], b: "c d"} becomes
			// a=x&a=y&b=c%20d&, trailing & included. Keys are inserted as given and only the
			// values are escaped.
			string paramStr = "";

			// 値がIListの場合、要素ごとに同じkeyのパラメータとして連ねる
			foreach (var key in postData.Keys) {
				if (postData[key] is IList) {
					foreach (var val in ((IList)postData[key])) {
						paramStr += string.Format("{0}={1}&", key, EscapeDataToString(val));
					}
				} else {
					paramStr += string.Format("{0}={1}&", key, EscapeDataToString(postData[key]));
				}
			}

			// ContentLength must equal the number of bytes actually written, so it is taken from
			// this byte array.
			byte[] bytes = Encoding.ASCII.GetBytes(paramStr);
			HttpWebRequest req = CreateRequest(url, "POST", user, pwd);
			req.ContentType = "application/x-www-form-urlencoded";
			req.ContentLength = bytes.Length;
			try {
				// The body is sent here, and a failure aborts the request and rethrows. Callers
				// therefore get either a request with its body written or an exception.
				Stream reqStream = req.GetRequestStream();
				reqStream.Write(bytes, 0, bytes.Length);
				reqStream.Close();
				return req;
			} catch {
				req.Abort();
				throw;
			}
		}

		public static string EscapeDataToString(object obj) {
			string str;
			// A null value becomes an empty string, so a null entry still produces "key=".
			if (obj == null) {
				return "";
			}

			StringBuilder builder = new StringBuilder();
			str = obj.ToString();
			int length = str.Length;
			// Each Uri.EscapeDataString call escapes at most 65519 characters, and the results are
			// joined. A 100000-character string is escaped as 65519 and then 34481 characters.
			int offset = 65519;
			int index = 0;
			while (index < length) {
				builder.Append(Uri.EscapeDataString(str.Substring(index, Math.Min(offset, length - index))));
				index += offset;
			}
			return builder.ToString();
		}
		/// <summary>
		/// リクエストオブジェクトを利用して、結果を文字列で返す。
		/// </summary>
		/// <param name="req">HTTPリクエスト</param>
		/// <param name="encoding">エンコーディング</param>
		/// <returns>string</returns>
		protected virtual string GetResponseAsString(HttpWebRequest req, Encoding encoding) {
			return GetResponseAsString(req, encoding, out _);
		}
		/// <summary>
		/// リクエストオブジェクトを利用して、結果を文字列で返す。
		/// </summary>
		/// <param name="req">HTTPリクエスト</param>
		/// <param name="encoding">エンコーディング</param>
		/// <returns>string</returns>
		protected virtual string GetResponseAsString(HttpWebRequest req, Encoding encoding, out string contentType) {
			// The body is decoded with the given encoding whatever charset the header names.
			// contentType receives the Content-Type header, or null when the header is absent.
			WebResponse resp = req.GetResponse();
			contentType = resp.Headers.Get("Content-Type");
			var receiveStream = resp.GetResponseStream();
			var readStream = new StreamReader(receiveStream, encoding);
			string res = readStream.ReadToEnd();
			readStream.Close();
			receiveStream.Close();
			return res;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected virtual void Init() {
			// These ServicePointManager settings are process-wide and every construction sets them
			// again. Only TLS 1.2 is enabled, and the certificate callback becomes this instance's
			// method.
			ServicePointManager.Expect100Continue = true;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			this.Timeout = 60000;
			this.Encoding = Xhr.EncodingSjis;
			this.UserAgent = Xhr.UserAgentIE;
			this.CookieContainer = new CookieContainer();
			ServicePointManager.ServerCertificateValidationCallback = OnRemoteCertificateValidationCallback;
		}

		protected bool OnRemoteCertificateValidationCallback(object sender,
					X509Certificate certificate,
					X509Chain chain,
					System.Net.Security.SslPolicyErrors sslPolicyErrors) {
			// A server certificate is accepted only when no SSL policy errors are reported.
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}
		/// <summary>
		/// リクエスト情報を作成
		/// </summary>
		/// <param name="url">url</param>
		/// <param name="user">basic認証用のユーザー</param>
		/// <param name="pwd">basic認証用のパスワード</param>
		/// <returns></returns>
		protected virtual HttpWebRequest CreateRequest(string url, string method, string user = null, string pwd = null) {
			// The https probe runs here, before the request object exists, so the rewritten URL is
			// the one the request is created for.
			if (this.ShouldTryNoSsl) {
				url = this.TrySkipSslIfHttpsFailed(url, user, pwd);
			}
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			// Attaches the instance's shared cookie container, so cookies carry across all
			// requests.
			req.CookieContainer = this.CookieContainer;
			req.UserAgent = this.UserAgent;
			req.KeepAlive = true;
			req.Method = method;
			SetBasicAuthInfo(user, pwd, req);
			// Zero leaves the request's own default timeout in place.
			if (this.Timeout != 0) {
				req.Timeout = this.Timeout;
			}
			// Recorded as soon as it is created, even if the caller never sends it.
			this.LastRequest = req;
			return req;
		}

		string TrySkipSslIfHttpsFailed(string url, string user = null, string pwd = null) {
			string lowerUrl = url.ToLower();
			if(!lowerUrl.StartsWith("https://")) {
				return url;
			}
			Uri uri = new Uri(lowerUrl);
			bool shouldTrySkipSsl;
			// The first request to a host runs the probe and caches its answer, and later requests
			// to that host reuse the answer.
			if(!_shouldSkipSslDict.TryGetValue(uri.Host, out shouldTrySkipSsl)){
				shouldTrySkipSsl = !this.IsHttpsValiable(lowerUrl, user, pwd);
				_shouldSkipSslDict.Add(uri.Host, shouldTrySkipSsl);
			}
			if (!shouldTrySkipSsl) {
				return url;
			}
			return "http://" + url.Substring("https://".Length);
		}

		private bool IsHttpsValiable(string url, string user, string pwd) {
			HttpWebResponse resp = null;
			try {
				// The probe uses a new instance with a 5-second timeout. Its ShouldTryNoSsl is
				// false, so its CreateRequest does not probe again, but its Init resets the
				// process-wide settings.
				var xhr = new Xhr(this.Encoding);
				xhr.Timeout = 5000;
				Uri uri = new Uri(url);
				string loginUrl = string.Format("https://{0}:{1}", uri.Host, uri.Port);
				resp = xhr.CreateRequest(loginUrl, "GET", user, pwd).GetResponse() as HttpWebResponse;
				return true;
			} catch (WebException ex) when (ex.Status == WebExceptionStatus.ProtocolError && ex.Response != null) {
				//httpsで応答があった(エラーステータス)
				ex.Response.Close();
				// An HTTP error status still shows that the host answers over https, so it counts
				// as available.
				return true;
			} catch {
				//ネットが有効ではない
				//だめだったら、素で行く
				return false;
			} finally {
				resp?.Dispose();
			}

		}

		/// <summary>
		/// ユーザー名・パスワードがあれば認証情報を利用する
		/// </summary>
		/// <param name="user"></param>
		/// <param name="pwd"></param>
		/// <param name="req"></param>
		private void SetBasicAuthInfo(string user, string pwd, HttpWebRequest req) {
			// A non-empty user replaces the stored Credentials with a Basic credential for this
			// request's URI. An empty user keeps whatever an earlier request stored.
			if (!string.IsNullOrEmpty(user)) {
				this.Credentials = new CredentialCache
				{
					{ req.RequestUri,"Basic", new NetworkCredential(user, pwd) }
				};
			}
			// Stored credentials are applied with PreAuthenticate to every request once any
			// earlier call has set them.
			if (this.Credentials != null) {
				req.PreAuthenticate = true;
				req.Credentials = this.Credentials;
			}
		}
		#endregion/////////////////////////////////////////////////
	}
}
