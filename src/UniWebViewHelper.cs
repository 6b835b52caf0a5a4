/*
 * Reports screen size in pixels and a fixed scale of 1, and builds paths under the streaming
 * assets folder.
 */
using UnityEngine;

public class UniWebViewHelper {

	static public int screenHeight {
		get {
			return Screen.height;
		}
	}

	static public int screenWidth {
		get {
			return Screen.width;
		}
	}

	static public int screenScale {
		get {
			return 1;
		}
	}

	static public string streamingAssetURLForPath(string path) {
		return Application.streamingAssetsPath + "/" + path;
	}
}
