/*
 * Keeps a local copy of the files listed in a JSON manifest, in a named folder under the Android
 * cache directory, with each file stored under its md5. SetConfig parses the manifest and resets
 * all counters, and Scan then marks the files already on disk and lists unreferenced ones for
 * Clean. Files arrive either by splitting one pack blob on a worker thread or by HTTP, where
 * DownloadAll keeps up to six requests in flight and each completion starts the next missing item.
 * The load methods map a manifest name to its md5 path.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using MiniJSON;

public class BundleCache {

	public const string PLATFORM = "android";
	
	private string cachePath;
	public BundleCache(string name) {
		// The trailing slash lets file paths be built as cachePath + md5, and it is the exact
		// prefix Scan strips from listed files.
		cachePath = GetParentDirectory() + "/" + name + "/";
	}
	
	// *** PARSE CONFIG ***
	
	private string sourceUri;
	
	/// <summary>
	/// The fields up to crc come from the manifest keys name, src, size, md5 and crc, while exists
	/// and downloading are runtime state.
	/// </summary>
	public struct Item {
		public string fullName;
		public int size;
		public string source;
		public string md5;
		public int crc;
		public bool exists, downloading;
		public void Load(Dictionary<string, object> json) {
			object tmp;
			if (json.TryGetValue("name", out tmp)) 																	fullName = (tmp as string);
			if (json.TryGetValue("src", out tmp)) 																	source = (tmp as string);
			// MiniJSON yields whole numbers as long, so the value is unboxed as long before
			// narrowing, and a fractional number would throw InvalidCastException.
			if (json.TryGetValue("size", out tmp)) 																	size = (int)(long)tmp;
			if (json.TryGetValue("md5", out tmp)) 																	md5 = (tmp as string);
			if (json.TryGetValue("crc", out tmp)) 																	crc = (int)(long)tmp;
			// Without a src, the download URL becomes sourceUri plus the item's name.
			if (string.IsNullOrEmpty(source))																		source = fullName;
		}
	}
	
	private Item[] items;
	private Dictionary<string, int> itemLookup;
	
	/// <summary>
	/// Both counters start at the manifest totals and only go down, as files are found or
	/// downloaded, and IsReady is true when neededItems reaches 0.
	/// </summary>
	int neededSize, neededItems;
	
	bool scanned;
	
	/// <summary>
	/// Every field is reset first, so a config without "items" leaves items null and IsReady false.
	/// </summary>
	public void SetConfig(string config, string defaultUri=null) {
		sourceUri = defaultUri;
		items = null;
		itemLookup = null;
		neededSize = 0;
		neededItems = 0;
		scanned = false;
		unused = null;
		
		Dictionary<string, object> json = (Json.Deserialize(config) as Dictionary<string, object>);
		
		object tmp;
		// A "src" key in the config overrides defaultUri.
		if (json.TryGetValue("src", out tmp))																		sourceUri = (tmp as string);
		if (json.TryGetValue("items", out tmp)) {
			List<object> list = (tmp as List<object>);
			int count = list.Count;
			items = new Item[count];
			itemLookup = new Dictionary<string, int>(count);
			
			neededSize = 0;
			neededItems = count;
			
			for (int i = 0; i < count; i++) {
				items[i].Load((list[i] as Dictionary<string, object>));
				neededSize += items[i].size;
				// Add throws ArgumentException on a duplicate name, which leaves SetConfig half
				// done.
				itemLookup.Add(items[i].fullName, i);
			}
		}
	}
	
	public static string GetParentDirectory() {
		return android.app.Activity.current.getCacheDir();
	}
		
	public bool Exists() {
		return Directory.Exists(cachePath);
	}
	
	public bool IsReady() {
		return items != null && neededItems == 0;
	}

	
	// scan for already downloaded files and count the size
	public void Scan() {
		scanned = true;
		
		if (!Directory.Exists(cachePath)) {
			return;
		}
		
		// Any IO error ends the scan silently, and unused then keeps its earlier value.
		try {
			string[] existing = Directory.GetFiles(cachePath);
			// Strips the directory prefix, so for example "<cachePath>abc" becomes "abc", which is
			// compared with item md5 values.
			existing = System.Array.ConvertAll<string, string>(existing, file => file.Substring(cachePath.Length)); 
			Dictionary<string, bool> cacheMap = new Dictionary<string, bool>(existing.Length);
			for (int i = 0; i < existing.Length; i++) {
		    	cacheMap.Add(existing[i], false);
			}
			
			for (int i = 0; i < items.Length; i++) {
				bool val;
				if (cacheMap.TryGetValue(items[i].md5, out val)) {
					string md5 = items[i].md5;
					cacheMap[md5] = true;
					
					FileInfo fi = new FileInfo(cachePath + md5);
					// A file whose length differs from the manifest size is deleted, and its item
					// stays counted as needed.
					if (fi.Length != items[i].size) {
						File.Delete(cachePath + md5);
						continue;
					}
					
					// The exists guard keeps a repeated Scan from subtracting the same item twice.
					if (!items[i].exists) {
						items[i].exists = true;
						neededSize -= items[i].size;
						neededItems--;
					}
				}
			}
			
			List<string> unusedList = new List<string>();
			// Only files that matched no item keep false; deleted size-mismatched files were set
			// true and are not listed.
			foreach (KeyValuePair<string, bool> item in cacheMap) {
		        if (!item.Value) {
					unusedList.Add(item.Key);
				}
			}
			unused = unusedList.ToArray();
		}
		catch {
		}
	}
	
	// remove unused files
	string[] unused = null;
									
	/// <summary>
	/// Clean needs a successful Scan first; while unused is null the exception is swallowed and
	/// nothing is deleted.
	/// </summary>
	public void Clean() {
		try {
			for (int i = 0; i < unused.Length; i++) {
				string file = unused[i];
				File.Delete(cachePath + file);
			}
			unused = null;
		}
		catch {
		}
	}
	
	public int GetRemainingDownloadSize() {
		return neededSize;
	}
	

	// *** DOWNLOADING: SINGLE ***
	
	private bool EnsureDirectory() {
		try {
			if (!Directory.Exists(cachePath)) {
				Directory.CreateDirectory(cachePath);
			}
			return true;
		}
		catch {
		}
		return false;
	}
	
	/// <summary>
	/// Produces 32 lowercase hex characters, the form FetchToCache compares against the manifest
	/// md5.
	/// </summary>
	public static string CalcMD5String(byte[] data) {
		using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create()) {
			byte[] hash = md5.ComputeHash(data);
			StringBuilder sb = new StringBuilder();
        	for (int i = 0; i < hash.Length; i++) {
            	sb.Append(hash[i].ToString("x2"));
        	}
			return sb.ToString();
		}
	}
	
	/// <summary>
	/// Runs as a coroutine: it loads the pack through Resources, copies its bytes, unloads the
	/// asset, then polls the semaphore once per frame without blocking.
	/// </summary>
	public IEnumerator PopulateFromResources(string packFilePath) {
		ResourceRequest request = Resources.LoadAsync(packFilePath, typeof(TextAsset));
		yield return request;
		byte[] packData = ((TextAsset)request.asset).bytes;
		Resources.UnloadAsset(request.asset);
		Semaphore sem = PopulateFromPackDataAsync(packData);
		while(!sem.WaitOne(0)) {
			yield return null;
		}
	}
	
	/// <summary>
	/// The pack is the item files laid end to end in manifest order; with sizes 10 and 20, item 0
	/// takes bytes 0–9 and item 1 bytes 10–29. The counters stay unchanged until a later Scan sees
	/// these files. The semaphore is released in finally, so a waiter finishes even if writing
	/// throws.
	/// </summary>
	public Semaphore PopulateFromPackDataAsync(byte[] packData) {
		
		Semaphore complete = new Semaphore(0, 1);
		
		ThreadPool.QueueUserWorkItem(state => {
			try {
				EnsureDirectory();
				int index = 0;
				for (int i = 0; i < items.Length; i++) {							
					string outFilePath = GetFilePath(i);
					using (var fileStream = new FileStream(outFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None)) {
						fileStream.Write(packData, index, items[i].size);
						fileStream.Close();
					}																		
					index += items[i].size;
				}
			}
			finally {
				complete.Release();
			}
		});
			
		return complete;
	}
	
	
	/// <summary>
	/// The response is checked for length and then md5 before anything is written, and only a
	/// successful write marks the item present and lowers the counters.
	/// </summary>
	DraranorHttp FetchToCache(int item, System.Action<int, DraranorHttp, bool> onCompletion) {
		DraranorHttp req = DraranorHttp.Request("GET", sourceUri + items[item].source);
		items[item].downloading = true;
		req.onResponse = (DraranorHttp http) => {
			items[item].downloading = false;
			if (http.errorMessage != null
				|| http.bytes == null
				|| http.bytes.Length != items[item].size) {
				
				onCompletion(item, http, false);
				
				return;
			}

			if (items[item].md5 != CalcMD5String(http.bytes)) {
				
				onCompletion(item, http, false);
				
				return;
			}
			
			try {
				EnsureDirectory();
				Persist.WriteAllBytes(GetFilePath(item), http.bytes);
				items[item].exists = true;
				neededSize -= items[item].size;
				neededItems--;
				
				onCompletion(item, http, true);
			}
			catch (System.Exception) {
				
				onCompletion(item, http, false);
				
				return;
			}
		};
		
		return req;
	}
	
	/// <summary>
	/// Searches from item, wrapping around, for an item neither present nor in flight; callers only
	/// call it while fewer requests are in flight than items needed.
	/// </summary>
	int DownloadNext(int item, System.Action<int, DraranorHttp, bool> onComplete) {
		if (item >= items.Length) {
			item = 0;
		}
		while (items[item].exists || items[item].downloading) {
			if (++item >= items.Length) {
				item = 0;
			}
		}
		// currentReq is what OnDownloadComplete removes from and PauseDownload aborts.
		currentReq.Add(FetchToCache(item, onComplete));
		return item;
	}
	
	// *** MULTIPLE DOWNLOADS ***
	
	const int MAX_CONCURRENT_DOWNLOADS = 6;
	List<DraranorHttp> currentReq = new List<DraranorHttp>(MAX_CONCURRENT_DOWNLOADS);
	
	System.Action<bool> completionHandler = null;
	
	void SendCompletionResult(bool success) {
		if (completionHandler != null) {
			completionHandler(success);
		}
		completionHandler = null;
	}
	
	/// <summary>
	/// Checks run in order: all items done reports success, a pause reports failure only once the
	/// last in-flight request ends, and any other failure reports false at once.
	/// </summary>
	void OnDownloadComplete(int item, DraranorHttp http, bool success) {
		
		bool remove = currentReq.Remove(http);
		
		if (neededItems == 0) {
			// exit early, opportunity to release req manually.
			SendCompletionResult(true);
			return;
		}
		
		if (pauseDownload) {
			if (currentReq.Count == 0) {
				SendCompletionResult(false);
            }
            
            return;
        }
		
		if (!success) {
			// download failed, we're done!
			SendCompletionResult(false);
			return;
		}
		
		// completionHandler is null once a result was sent, so no new request starts after that.
		if (completionHandler != null && currentReq.Count < neededItems) {
			DownloadNext(item + 1, OnDownloadComplete);
		}
	}
	
	bool pauseDownload = false;
	
	/// <summary>
	/// With pauseDownload set, OnDownloadComplete reports false when currentReq empties.
	/// </summary>
	public void PauseDownload() {
		pauseDownload = true;
		foreach (DraranorHttp req in currentReq) {
			req.Abort();
		}
	}
	
	public void DownloadAll(System.Action<bool> onComplete) {
		pauseDownload = false;
		completionHandler = onComplete;
		int item = 0;
		// Spreads the first searches over the list; with 30 items the gap is 5, so they start at
		// 0, 5, 10 and so on, and with fewer than 6 items every search starts at 0.
		int gap = items.Length / MAX_CONCURRENT_DOWNLOADS;
		while (currentReq.Count < MAX_CONCURRENT_DOWNLOADS && currentReq.Count < neededItems) {
			DownloadNext(item, OnDownloadComplete);
			item += gap;
		}
		// With nothing needed, no request starts and success is reported at once.
		if (neededItems == 0) {
			SendCompletionResult(true);
		}
	}
	
	
	// *** POST DOWNLOAD ***
	
	string GetFilePath(int item) {
		// Items with equal md5 share one file.
		return cachePath + items[item].md5;
	}
	
	public string GetFilePath(string filePath) {
		// A name missing from the manifest throws KeyNotFoundException.
		return GetFilePath(itemLookup[filePath]);
	}
	
	public AssetBundle LoadBundleSync(string filePath) {
		// Bundles are looked up under the "android/" prefix of their manifest names.
		return AssetBundle.LoadFromFile(GetFilePath("android/" + filePath));
	}
	
	public AssetBundleCreateRequest LoadBundleAsync(string filePath) {
		return AssetBundle.LoadFromFileAsync(GetFilePath("android/" + filePath));
	}
	
	public byte[] LoadDataSync(string filePath) {
		return Persist.ReadAllBytes(GetFilePath(filePath));
	}
	
	public YieldInstruction LoadDataAsync(string filePath, System.Action<byte[]> dataCallback) {
		return Persist.ReadAllBytesAsync(GetFilePath(filePath), dataCallback);
	}
	
}
