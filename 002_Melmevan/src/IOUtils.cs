/*
 * Static file-system helpers for a Windows Forms program: size formatting, recursive copy and
 * mirroring of folders, unique file and folder names, zip creation and extraction through
 * SharpZipLib's FastZip, text reading with encoding detection, binary serialization, resource
 * extraction and a lock-file guard. The methods share small building blocks. PrepareFolder creates
 * a directory when it is absent, GetTmpFilename reserves names for IsFolderWriteable and
 * ExtractResourceToTmpFile, and TryToDelDir removes folders for SyncDir. The caller owns and must
 * delete folders made by UnzipToTmpFolder, PrepareTmpFolder and GetTmpFolder. TryToDelDir (when
 * retrying) and TryMoveFile show message boxes, so they need a context where UI can appear.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;

namespace Melmevan
{
	public class IOUtils
	{
		public static string ConvertFilesize(long byteSize)
		{
			string rlt = "";

			// The lambda captures byteSize and writes into rlt. It returns false only when the
			// size is above the unit's upper bound, so the caller can fall through to the next
			// larger unit.
			Func<string, long, long, bool> format = (string unit, long max, long unitSize) =>
			{
				if (byteSize > max) return false;
				// Integer division truncates. For example, 1536 is above 1024 but not above
				// 1048576, so the result is "1KB". A value of exactly 1024 is not above the B
				// limit and stays "1024B".
				rlt = $"{byteSize / unitSize}{unit}";
				return true;
			};

			if (format("B", 1024, 1)) return rlt;
			if (format("KB", 1024 * 1024, 1024)) return rlt;
			if (format("MB", 1024 * 1024 * 1024, 1024 * 1024)) return rlt;
			// GB is the last unit, with long.MaxValue as its bound, so this call always fills rlt.
			format("GB", long.MaxValue, 1024 * 1024 * 1024);
			return rlt;
		}

		/// <summary>
		/// srcDirからdstDirにファイルをコピーします
		/// </summary>
		/// <param name="srcDir">コピー元フォルダ</param>
		/// <param name="dstDir">コピー先フォルダ</param>
		/// <param name="overwrite">上書きするかどうかのフラグ</param>
		/// <param name="copySubFolders">サブフォルダ内もコピーするかどうかのフラグ</param>
		/// <param name="onlyNew">新ファイルのみ</param>
		public static void CopyDir(string srcDir, string dstDir, bool overwrite, bool copySubFolders, bool onlyNew = false)
		{
			if (!System.IO.Directory.Exists(srcDir))
			{
				throw new System.IO.IOException(string.Format("フォルダが見つかりません。\n{0}", srcDir));
			}

			//コピー先のディレクトリがなければ作成する
			if (!System.IO.Directory.Exists(dstDir))
			{
				System.IO.Directory.CreateDirectory(dstDir);
			}

			//ファイルのコピー
			foreach (string s in System.IO.Directory.GetFiles(srcDir))
			{
				//コピー先のファイル名
				string d = System.IO.Path.Combine(dstDir, System.IO.Path.GetFileName(s));

				// IsFileNewerThan returns true when d does not exist yet, so new files are always
				// copied.
				if (onlyNew && !IsFileNewerThan(s, d)) continue;

				// If overwrite is false and d already exists, File.Copy throws an IOException.
				System.IO.File.Copy(s, d, overwrite);
			}

			//サブフォルダのコピー
			if (!copySubFolders) return;

			foreach (string subDir in System.IO.Directory.GetDirectories(srcDir))
			{
				// Recursive calls pass true for copySubFolders, so the whole tree below srcDir is
				// copied once the first call allows subfolders.
				CopyDir(subDir, System.IO.Path.Combine(dstDir,
					 System.IO.Path.GetFileName(subDir)), overwrite, true, onlyNew);
			}
		}
		public static bool IsFileNewerThan(string file1, string file2)
		{
			if (!System.IO.File.Exists(file2)) return true;
			return (System.IO.File.GetLastWriteTime(file1).CompareTo(System.IO.File.GetLastWriteTime(file2)) > 0);
		}

		/// <summary>
		/// srcDirの内容をdstDirに同期させる
		/// </summary>
		/// <param name="srcDir">コピー元フォルダ</param>
		/// <param name="dstDir">コピー先フォルダ</param>
		/// <param name="forceOverwrite">常に上書きするかどうかのフラグ</param>
		public static void SyncDir(string srcDir, string dstDir, bool forceOverwrite)
		{
			if (!System.IO.Directory.Exists(srcDir))
			{
				throw new System.IO.IOException(string.Format("フォルダが見つかりません。\n{0}", srcDir));
			}
			if (!System.IO.Directory.Exists(dstDir))
			{
				System.IO.Directory.CreateDirectory(dstDir);
			}

			//コピー元にあるファイル名を覚えておく
			var unusedFileInDst = new HashSet<string>();
			//コピー元にあるフォルダ名を覚えておく
			HashSet<string> unusedDirInDst;

			// Both listings are taken before any copying, so dstFiles holds only the files that
			// were in the destination beforehand.
			var srcFiles = System.IO.Directory.GetFiles(srcDir);
			var dstFiles = System.IO.Directory.GetFiles(dstDir);
			foreach (string s in srcFiles)
			{
				string fileName = System.IO.Path.GetFileName(s);
				// Despite its name, this set holds the lowercased names of files present in the
				// source. Lowercasing makes the later deletion check case-insensitive.
				unusedFileInDst.Add(fileName.ToLower());
				string d = System.IO.Path.Combine(dstDir, fileName);
				// A file is copied when it is missing or copying is forced. Otherwise it is copied
				// only when its timestamp differs from the destination's.
				if (forceOverwrite || !System.IO.File.Exists(d))
				{
					System.IO.File.Copy(s, d, true);
				}
				else
				{
					//タイムスタンプを比較する
					System.IO.FileInfo srcInfo = new System.IO.FileInfo(s);
					System.IO.FileInfo dstInfo = new System.IO.FileInfo(d);
					// Any difference in last write time, older or newer, triggers a copy, so the
					// destination follows the source in both directions.
					if (srcInfo.LastWriteTime.CompareTo(dstInfo.LastWriteTime) != 0)
					{
						System.IO.File.Copy(s, d, true);
					}
				}
			}
			//コピー元にもなかったファイルを削除する
			foreach (var file in dstFiles)
			{
				var fileName = System.IO.Path.GetFileName(file);
				// A destination file whose lowercased name is not among the source names is
				// deleted, which mirrors removals.
				if (!unusedFileInDst.Contains(fileName.ToLower())) System.IO.File.Delete(file);
			}

			//サブフォルダ
			unusedDirInDst = new HashSet<string>();
			var srcSubFolders = System.IO.Directory.GetDirectories(srcDir);
			var dstSubFolders = System.IO.Directory.GetDirectories(dstDir);
			foreach (string s in srcSubFolders)
			{
				var subdir = System.IO.Path.GetFileName(s);
				var d = System.IO.Path.Combine(dstDir, subdir);
				unusedDirInDst.Add(subdir.ToLower());
				// Each source subfolder is synced recursively, and missing destination folders are
				// created by the nested call.
				SyncDir(s, d, forceOverwrite);
			}
			foreach (var sub in dstSubFolders)
			{
				var subdir = System.IO.Path.GetFileName(sub);
				// TryToDelDir is called without retry, so a failed delete rethrows and stops the
				// sync.
				if (!unusedDirInDst.Contains(subdir.ToLower())) TryToDelDir(sub, false);
			}

		}

		/// <summary>
		/// 使用できないファイル名を使用できるようにする
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string GetSafeFilename(string filename)
		{
			// Each invalid character becomes a split point, so each one becomes one underscore.
			// For example, "a:b?c" becomes "a_b_c".
			return string.Join("_", filename.Split(System.IO.Path.GetInvalidFileNameChars()));
		}


		/// <summary>
		/// すでに使用されていないファイル名を作成する。
		///  `defaultName1`を作り、それが使われていればnを大きくしながら`defaultName123`という名前が使われていないかチェックする
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="defaultName"></param>
		/// <returns></returns>
		public static string GenerateNewFilename(string folder, string defaultName)
		{
			// The pattern is not anchored. It matches defaultName anywhere in an entry name,
			// followed by optional digits.
			var rgx = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(defaultName) + @"(\d+)?");
			var files = new List<string>();
			foreach (var file in System.IO.Directory.GetFiles(folder))
			{
				files.Add(file);
			}
			foreach (var file in System.IO.Directory.GetDirectories(folder))
			{
				files.Add(file);
			}
			int max = 0;
			foreach (var file in files)
			{
				// Files and folders are both checked, so the returned name avoids either kind.
				var m = rgx.Match(System.IO.Path.GetFileName(file));
				if (!m.Success) continue;
				// A bare match counts as number 1 being taken. A number n means n+1 is the next
				// free one. For example, with "Doc" and "Doc2" present, max becomes 3 and "Doc3"
				// is returned. With only "Doc" present, the result is "Doc1".
				if (m.Groups[1].Value == "") max = Math.Max(max, 1);
				else max = Math.Max(max, int.Parse(m.Groups[1].Value) + 1);
			}
			if (max == 0)
			{
				//一つも被っていない場合は、末尾に番号を付けずに返す
				return defaultName;
			}
			else
			{
				return defaultName + max.ToString();
			}
		}

		/// <summary>
		/// 無作為な名前のテンポラリフォルダを作成する
		/// </summary>
		/// <returns></returns>
		public static string PrepareTmpFolder()
		{
			string rlt = null;
			while (true)
			{
				rlt = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
				// Only a file with the same name stops reuse. If a directory already exists under
				// that name, PrepareFolder below returns it as it is.
				if (!System.IO.File.Exists(rlt)) break; //同じ名前のファイルが存在していないことを確認する
				System.Threading.Thread.Sleep(100); //少し待って再試行する
			}
			PrepareFolder(rlt);
			return rlt;
		}

		/// <summary>
		/// フォルダがすでにあればそのまま返す。ない場合、作ってから返す。
		/// </summary>
		/// <param name="rlt"></param>
		/// <returns></returns>
		public static string PrepareFolder(string rlt)
		{
			// Returns the same path it was given, so calls can be chained inline.
			if (!System.IO.Directory.Exists(rlt)) System.IO.Directory.CreateDirectory(rlt);
			return rlt;
		}

		/// <summary>
		/// ファイル名を指定して、適切にフォルダが作られファイルが消される
		/// </summary>
		/// <param name="fileName"></param>
		public static void PrepareDstFile(string fileName)
		{
			var folder = System.IO.Path.GetDirectoryName(fileName);
			if (!System.IO.Directory.Exists(folder)) System.IO.Directory.CreateDirectory(folder);
			// The existing file is removed so the caller writes a fresh file instead of updating
			// an old one.
			if (System.IO.File.Exists(fileName)) System.IO.File.Delete(fileName);
		}

		/// <summary>
		/// folderPathをzipFilenameに圧縮する
		/// </summary>
		/// <param name="folderPath"></param>
		/// <param name="zipFilename"></param>
		public static void ZipFolder(string folderPath, string zipFilename, bool compress,
			string password = null, int buffSize = 1048576)
		{
			// The target file is deleted first, so CreateZip always builds a new archive.
			PrepareDstFile(zipFilename);

			FastZip fastZip = new FastZip();
			// When compress is false, entries are stored without deflate compression.
			if (!compress) fastZip.CompressionLevel = ICSharpCode.SharpZipLib.Zip.Compression.Deflater.CompressionLevel.NO_COMPRESSION;
			fastZip.CreateEmptyDirectories = true;
			// Dynamic Zip64 lets the library switch to Zip64 records only when entry sizes need
			// it.
			fastZip.UseZip64 = UseZip64.Dynamic;
			if (password != null)
			{
				fastZip.Password = password;
			}
			// Recurse folders
			var recurse = true;
			// No file filter
			string fileFilter = null;
			// No directory filter
			string directoryFilter = null;
			// Recursion is on and both filters are null, so every file and subfolder under
			// folderPath is added.
			fastZip.CreateZip(zipFilename, folderPath, recurse, fileFilter, directoryFilter);
		}

		public static string UnzipToTmpFolder(string zipFilename, string password = null)
		{
			// GetTempFileName creates an empty file with a unique name. Deleting it and creating a
			// directory at the same path gives a unique temporary folder.
			string tmpFolder = System.IO.Path.GetTempFileName();
			System.IO.File.Delete(tmpFolder);
			PrepareFolder(tmpFolder);

			// The caller owns the returned folder and must delete it. ReadFileFromPwdZip does this
			// in its finally block.
			UnzipToFolder(zipFilename, tmpFolder, password);

			return tmpFolder;
		}

		/// <summary>
		/// zipFilenameをdstFolderに展開する
		/// </summary>
		/// <param name="zipFilename"></param>
		/// <param name="dstFolder"></param>
		public static void UnzipToFolder(string zipFilename, string dstFolder,
			string password = null, int buffSize = 1048576)
		{
			FastZip fastZip = PrepareUnzipper(password);
			fastZip.ExtractZip(zipFilename, dstFolder, "");
		}

		private static FastZip PrepareUnzipper(string password)
		{
			FastZip fastZip = new FastZip();
			// Stored attributes and timestamps are restored, and directories that are empty in the
			// archive are recreated.
			fastZip.RestoreAttributesOnExtract = true;
			fastZip.RestoreDateTimeOnExtract = true;
			fastZip.CreateEmptyDirectories = true;
			if (password != null)
			{
				fastZip.Password = password;
			}

			return fastZip;
		}


		public static string ReadFileFromPwdZip<T>(string zipFileName, string filename, string pwd)
		{
			// Returns null when the archive is missing or the named entry is not in it. Otherwise
			// it returns the entry's text.
			if (!System.IO.File.Exists(zipFileName)) return null;

			string nameDir = null;
			try
			{
				// The whole archive is extracted to a temporary folder just to read one entry.
				// filename is a path relative to the archive root.
				nameDir = IOUtils.UnzipToTmpFolder(zipFileName, pwd);
				var nameFile = System.IO.Path.Combine(nameDir, filename);
				if (!System.IO.File.Exists(nameFile)) return null;
				var json = System.IO.File.ReadAllText(nameFile);
				return json;
			}
			finally
			{
				// Runs on both the return and the exception paths, so the extracted copy never
				// stays behind once extraction has returned a folder.
				if (nameDir != null && System.IO.Directory.Exists(nameDir)) System.IO.Directory.Delete(nameDir, true);
			}
		}

		public static void SaveFile(string filename, string contents)
		{
			// Encoding.UTF8 makes File.WriteAllText write a byte order mark.
			SaveFile(filename, contents, Encoding.UTF8);
		}
		public static void SaveFile(string filename, string contents, Encoding encoding)
		{
			var folder = System.IO.Path.GetDirectoryName(filename);
			// Missing parent folders are created before writing, so any depth of new path can be
			// saved.
			if (!System.IO.Directory.Exists(folder)) System.IO.Directory.CreateDirectory(folder);
			System.IO.File.WriteAllText(filename, contents, encoding);
		}


		/// <summary>
		/// URIを受け取って、それがfile:/から始まる場合は、ローカルファイル名に変えて返す
		/// </summary>
		/// <param name="txt"></param>
		/// <returns></returns>
		public static string ConvertUriToWinFileName(string txt)
		{
			var uri = new Uri(txt);
			// Non-file URIs such as http are returned unchanged. The Uri constructor throws for
			// strings that are not absolute URIs.
			if (!uri.IsFile) return txt;
			return uri.LocalPath + Uri.UnescapeDataString(uri.Fragment);
		}

		/// <summary>
		/// フォルダを消す。
		/// パスの取得に失敗したり、フォルダが「見つからない」場合はそのまま成功する。
		/// </summary>
		/// <param name="dirPath"></param>
		/// <param name="retryWhileFailed">失敗したらメッセージを出して再試行するかどうかのフラグ</param>
		/// <returns>消せたらtrue</returns>
		public static bool TryToDelDir(string dirPath, bool retryWhileFailed)
		{
			if (string.IsNullOrEmpty(dirPath)) return true;
			// An empty path or a folder that is already gone counts as success.
			if (!System.IO.Directory.Exists(dirPath)) return true;
			while (true)
			{
				try
				{
					System.IO.Directory.Delete(dirPath, true);
					return true;
				}
				catch (Exception ex)
				{
					// Without retry, the original exception reaches the caller. With retry, the
					// user can repeat the attempt or cancel, and cancelling returns false.
					if (!retryWhileFailed) throw;
					if (MessageBox.Show(string.Format("フォルダの削除に失敗しました。\n{0}\n{1}\n再度試しますか？", dirPath, ex.Message), "エラー", MessageBoxButtons.OKCancel) != DialogResult.OK)
					{
						return false;
					}
				}
			}
		}


		/// <summary>
		/// このファイルに書き込めるかどうかを調べます
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static bool IsWriteable(string filename)
		{
			// A missing file counts as writable, because nothing blocks creating it.
			if (!System.IO.File.Exists(filename)) return true;
			System.IO.FileStream stream = null;
			try
			{
				//読み取り・書き込み・他共有禁止でファイルを開いてみて書き込み可能かどうかを調べる
				stream = System.IO.File.Open(filename, System.IO.FileMode.Open,
					System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
			}
			catch (System.IO.IOException)
			{
				//他のプロセスがファイルを使っている
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				//アクセスが拒否された
				return false;
			}
			finally
			{
				// The probe stream is closed right away, so the check does not keep the file
				// locked.
				if (stream != null) stream.Close();
			}
			return true;
		}

		/// <summary>
		/// 指定したフォルダが記入可能化どうかを返す
		/// </summary>
		/// <param name="folder"></param>
		/// <returns></returns>
		public static bool IsFolderWriteable(string folder)
		{
			//確認対象フォルダがない場合、親のほうへ探しに行って作成可能かどうかを調べる
			string parent = folder;
			// Walks up to the nearest existing ancestor. At a root, GetDirectoryName returns null.
			// On the next pass prevParent and parent are both null and do not exist, so the method
			// returns false instead of looping.
			while (!System.IO.Directory.Exists(parent))
			{
				string prevParent = parent;
				parent = System.IO.Path.GetDirectoryName(prevParent);
				if (prevParent == parent && !System.IO.Directory.Exists(parent))
				{
					return false; //フォルダがない
				}
			}

			try
			{
				//新規テンポラリファイル名を取得する
				var tmp = GetTmpFilename(parent);
				//ファイルを削除する
				if (System.IO.File.Exists(tmp)) System.IO.File.Delete(tmp);
				return true; //テンポラリファイルを作成できている
			}
			catch
			{
				return false; //作成できていない
			}
		}

		/// <summary>
		/// このXMLファイルが平文XMLかどうか
		/// </summary>
		/// <param name="xmlFileName"></param>
		/// <returns></returns>
		public static bool IsPlainTextXml(string xmlFileName)
		{
			//最初の行を見て<?が先頭にあるかどうかを調べる
			return ReadFirstLine(xmlFileName).ToLower().IndexOf("<?xml ") == 0;
		}

		/// <summary>
		/// ファイルを開いて最初の行を返す
		/// </summary>
		/// <param name="xmlFileName"></param>
		/// <returns></returns>
		public static string ReadFirstLine(string xmlFileName)
		{
			string rlt;
			using (var sr = new System.IO.StreamReader(xmlFileName))
			{
				// An empty file yields "" instead of null, so callers such as IsPlainTextXml can
				// call string methods on the result.
				rlt = sr.ReadLine() ?? ""; //1行だけ読み込む
			}
			return rlt;
		}
		/// <summary>
		/// バイナリファイルに書き込む
		/// </summary>
		/// <typeparam name="T">書き込むオブジェクトの型</typeparam>
		/// <param name="filePath">書き込むファイルのパス</param>
		/// <param name="objectToWrite">書き込むオブジェクト</param>
		/// <param name="append">ファイルに追加書き込みするかどうか</param>
		public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
		{
			PrepareFolder(System.IO.Path.GetDirectoryName(filePath));
			// In append mode another serialized object is added after the existing ones.
			// ReadFromBinaryFile reads only the first object from the start of the stream.
			using (System.IO.Stream stream = System.IO.File.Open(filePath, append ? System.IO.FileMode.Append : System.IO.FileMode.Create))
			{
				var binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(stream, objectToWrite);
			}
		}

		/// <summary>
		/// バイナリファイルから読み込む
		/// </summary>
		/// <typeparam name="T">読み込むオブジェクトの型</typeparam>
		/// <param name="filePath">読み込むファイルのパス</param>
		/// <returns>復元されたオブジェクト</returns>
		public static T ReadFromBinaryFile<T>(string filePath)
		{
			using (System.IO.Stream stream = System.IO.File.Open(filePath, System.IO.FileMode.Open))
			{
				var binaryFormatter = new BinaryFormatter();
				// The cast throws InvalidCastException if the stored object is not a T.
				return (T)binaryFormatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// 指定したファイルを文字列の配列として開く。文字コードは自動検出する
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string[] ReadAllLines(string fileName)
		{
			//文字コードを自動判別してテキストを開く
			System.Text.Encoding encoding = DetachEncoding(fileName);
			// The file is read twice, once whole for encoding detection and once here to decode
			// it.
			return System.IO.File.ReadAllLines(fileName, encoding);
		}

		/// <summary>
		/// 指定したファイルを文字列として取得する。文字コードは自動検出する
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string ReadAllText(string fileName)
		{
			System.Text.Encoding encoding = DetachEncoding(fileName);
			return System.IO.File.ReadAllText(fileName, encoding);
		}

		/// <summary>
		/// 内容が同一なファイルかどうかを返す
		/// </summary>
		/// <param name="file1"></param>
		/// <param name="file2"></param>
		/// <returns></returns>
		public static bool IsSameFile(string file1, string file2)
		{
			//ファイルの容量のプロパティを見る
			System.IO.FileInfo fi1 = new System.IO.FileInfo(file1);
			System.IO.FileInfo fi2 = new System.IO.FileInfo(file2);
			// Files of different lengths are rejected without being opened. Two empty files
			// compare as equal.
			if (fi1.Length != fi2.Length) return false; //容量がちがう

			//内容を比較する
			using (System.IO.FileStream fs1 = fi1.OpenRead(), fs2 = fi2.OpenRead())
			{
				// The contents are compared in 2048-byte blocks. Reading ends when fs1 returns no
				// more bytes.
				byte[] bs1 = new byte[2048];
				byte[] bs2 = new byte[2048];
				int remain = 0;
				while (fs1.CanRead)
				{
					int readSize = fs1.Read(bs1, remain, 2048);
					if (readSize <= 0) break;
					fs2.Read(bs2, remain, 2048);
					for (int i = 0; i < readSize; i++)
					{
						if (bs1[i] != bs2[i]) return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// ファイルの内容から文字コードを判別して返す
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private static Encoding DetachEncoding(string fileName)
		{
			using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				// The buffer has the size of the whole file, so detection sees all of its bytes.
				byte[] bytes = new byte[stream.Length];
				stream.Read(bytes, 0, bytes.Length);
				return Util.DetachEncoding(bytes);
			}
		}

		/// <summary>
		/// Windowsの規定アプリケーションでファイルを開こうと試みる。
		/// retry で再試行するかどうかを決められる。
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static bool TryToOpenByDefaultApp(string filename, Predicate<Exception> retry)
		{
			while (true)
			{
				try
				{
					System.Diagnostics.Process.Start(filename);
					return true;
				}
				catch (Exception ex)
				{
					// When the predicate returns true, the start is attempted again at once. It
					// must eventually return false, or the loop never ends.
					if (retry.Invoke(ex) == false) return false;
				}
			}
		}
		/// <summary>
		/// ユニークなテンポラリファイル名を取得し、空のファイルを作成する
		/// </summary>
		/// <returns></returns>
		public static string GetTmpFilename(string parentFolder)
		{
			PrepareFolder(parentFolder);
			// Up to 10 random names are tried. The first one not already used as a file is
			// reserved by creating it empty, and the method throws if all 10 collide.
			for (int i = 0; i < 10; i++)
			{
				var rlt = System.IO.Path.Combine(parentFolder, System.IO.Path.GetRandomFileName());
				if (!System.IO.File.Exists(rlt))
				{
					System.IO.File.WriteAllText(rlt, string.Empty); //空のファイルを作っておく
					return rlt;
				}
			}
			throw new Exception("Get tmp filename failed in " + parentFolder);
		}


		/// <summary>
		/// ユニークなテンポラリフォルダを取得し、作成する
		/// </summary>
		/// <returns></returns>
		public static string GetTmpFolder(string parentFolder)
		{
			PrepareFolder(parentFolder);
			// Like GetTmpFilename, but a directory is created instead of a file.
			for (int i = 0; i < 10; i++)
			{
				var rlt = System.IO.Path.Combine(parentFolder, System.IO.Path.GetRandomFileName());
				if (!System.IO.Directory.Exists(rlt))
				{
					PrepareFolder(rlt); //作ってパスを返す。ユーザーは使用後削除する必要がある。
					return rlt;
				}
			}
			throw new Exception("Get tmp folder name failed in " + parentFolder);
		}

		/// <summary>
		/// リソースを読みだしてテンポラリファイルに書き出す
		/// </summary>
		/// <param name="tplNamespace"></param>
		/// <returns></returns>
		public static string ExtractResourceToTmpFile(Assembly asm, string tplNamespace)
		{
			// The reserved temporary name serves as a stem. The resource's extension is appended,
			// for example stem "abc.xyz" plus ".docx", and the resource is written to that new
			// path.
			var rlt = GetTmpFilename(System.IO.Path.GetTempPath()) + System.IO.Path.GetExtension(tplNamespace);
			ExtractResourceToFile(asm, tplNamespace, rlt);
			return rlt;
		}
		/// <summary>
		/// リソースの内容を指定したファイル名でファイルに書き出す。ディレクトリを補完しない。
		/// </summary>
		/// <param name="tplNamespace"></param>
		/// <param name="filename"></param>
		public static void ExtractResourceToFile(Assembly asm, string tplNamespace, string filename)
		{
			using (var stream = asm.GetManifestResourceStream(tplNamespace))
			{
				// CreateNew throws IOException if filename already exists, and the parent folder
				// must already exist.
				using (var dstStream = new System.IO.FileStream(filename, System.IO.FileMode.CreateNew))
				{
					stream.CopyTo(dstStream);
				}
			}
		}

		/// <summary>
		/// 成功するまでファイルの移動を試みます。
		/// dstが既に存在したらforceOverrideがtrueなら自動で消し、falseなら確認する
		/// </summary>
		/// <param name="src"></param>
		/// <param name="dst"></param>
		/// <param name="silent"></param>
		/// <param name="forceOverride"></param>
		/// <returns></returns>
		public static bool TryMoveFile(string src, string dst, bool silent, bool forceOverride)
		{
			//移動先=移動元は何もしなくていい
			if (src == dst) return true;

			while (true)
			{
				try
				{
					if (System.IO.File.Exists(dst))
					{
						bool isDelete = false;
						if (forceOverride)
						{
							isDelete = true;
						}
						else
						{
							var msg = string.Format(Resource.MsgConfirmOverwriteXx, dst);
							var res = System.Windows.Forms.MessageBox.Show(msg,
								Resource.TitleConfirm, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
							isDelete = (res == DialogResult.Yes);
						}
						// Declining the overwrite prompt returns false right away without showing
						// the retry dialog.
						if (isDelete) System.IO.File.Delete(dst); //消して上書きする
						else return false;
					}
					IOUtils.PrepareFolder(System.IO.Path.GetDirectoryName(dst));
					// The destination folder is created just before the move, so dst may point
					// into a new directory.
					System.IO.File.Move(src, dst);
					return true;
				}
				catch
				{
					// Any failure in the block, including a failed delete, asks the user whether
					// to retry the whole attempt. Yes repeats it and No returns false.
					var msg = string.Format(Resource.ConfirmOnMoveFileXx1ToXx2Failed, src, dst);
					var res = System.Windows.Forms.MessageBox.Show(msg, Resource.TitleError, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Hand);
					if (res == DialogResult.Yes) continue;
					else return false;
				}
			}
		}


		/// <summary>
		/// 指定したアセンブリの指定した名前空間にあるファイルを文字列で返す
		/// </summary>
		/// <param name="assemblyPath"></param>
		/// <param name="nameSpace"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string ReadAllInAssembly(string assemblyPath, string nameSpace, string filename)
		{
			//assemblyPathのassemblyをロードする
			Assembly myAssembly = Assembly.LoadFrom(assemblyPath);

			//リソースを開く
			var path = nameSpace + "." + filename;
			string txt = null;
			using (System.IO.Stream stream = myAssembly.GetManifestResourceStream(path))
			{
				using (var reader = new System.IO.StreamReader(stream))
				{
					txt = reader.ReadToEnd();
				} //using (Reader)
			}//using (Stream)
			return txt;
		}

		/// <summary>
		/// Sorts file paths by last write time. Null or empty paths come before real ones in
		/// ascending order.
		/// </summary>
		public class UpdateTimeSorter : IComparer<string>
		{
			public bool Asc { get; set; }
			public UpdateTimeSorter() : this(true) { }
			public UpdateTimeSorter(bool asc) { this.Asc = asc; }

			public int Compare(string x, string y)
			{
				var rlt = 0;
				if (string.IsNullOrEmpty(x))
				{
					if (string.IsNullOrEmpty(y)) rlt = 0;
					else rlt = -1;
				}
				else
				{
					if (string.IsNullOrEmpty(y)) rlt = 1;
					else
					{
						DateTime d1 = System.IO.File.GetLastWriteTime(x);
						DateTime d2 = System.IO.File.GetLastWriteTime(y);
						rlt = d1.CompareTo(d2);
					}
				}
				// Descending order negates the whole result, so empty paths move to the end as
				// well.
				if (!this.Asc) rlt = -rlt;
				return rlt;
			}
		}


		/// <summary>
		/// 指定したファイルのロックを取り、その間にアクションを実行する。
		/// ロックはタイムアウトになる可能性がある。
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="timeout"></param>
		/// <param name="action"></param>
		public static void LockToDo(string filename, int timeout, Action action)
		{
			// The lock is a separate file named after the target with ".lock" added, in the same
			// folder.
			string lockName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename),
				 System.IO.Path.GetFileName(filename) + ".lock");
			System.IO.FileStream fs = null;
			try
			{
				int totalWait = 0;
				while (totalWait < timeout)
				{
					try
					{
						// FileShare.None makes a second opener fail while the lock is held. Each
						// failure waits 100 ms, so a timeout of 1000 allows about 10 attempts.
						fs = System.IO.File.Open(lockName,
						System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
						break;
					}
					catch
					{
						System.Threading.Thread.Sleep(100);
						totalWait += 100;
					}
				}
				// When the wait reaches timeout, the loop ends and action still runs, without
				// holding the lock.
				action();
			}
			finally
			{
				// The lock file is closed and deleted only when this call opened it. This also
				// happens when action throws.
				if (fs != null)
				{
					fs.Close();
					System.IO.File.Delete(lockName);
				}
			}
		}
	}
}
