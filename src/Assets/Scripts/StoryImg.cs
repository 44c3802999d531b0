/*
 * Shows story picture number n full-screen on ui_texture. DownloadImg builds a per-device URL and
 * first looks for a cached PNG in persistentDataPath. If the PNG is found, it is loaded and scaled
 * at once. Otherwise LoadImage downloads the JPG, unwraps it through TextureLoadManager, saves it
 * as a PNG and calls DownloadImg again to show it from disk. ImgDownloaded is raised with the
 * image number both on success and on a failed download.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class StoryImg : MonoBehaviour {

	public delegate void SendGameEvent(GameEventArgs gea);
    public event SendGameEvent ImgDownloaded;

	public UITexture ui_texture;
	
	private string _imageURL;
	private int _width;
	private int _height;
	private string _file_name;
	private int _img_number;

	void Awake () {

	}

	public void DownloadImg(int img_number) {
		_img_number = img_number;

		string folderName = "Story";
		string deviceName = retinaProAtlasController.realDeviceName;
		// Several device names share a larger folder, for example android720 reads from
		// android800; any other name is used unchanged.
		switch (deviceName) {
		case "android720":
			deviceName = "android800";
			break;
		case "android1080":
			deviceName = "android1200";
			break;
		case "android600":
			deviceName = "android640";
			break;
		}
		
		// Replaces "/gateway.php" in GATEWAY_URL with RESOURCES_PART_URL. Image 3 then becomes
		// story_3.jpg in the Story folder for the device, cached locally as story_3.png.
		string resourcesURL = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) + "/" + folderName + "/" + WWW.EscapeURL(deviceName) + "/";
		_file_name = "story_" + _img_number;
		_imageURL = resourcesURL + _file_name + ".jpg";
		
		Debug.Log("[DownloadImg] _imageURL = "+_imageURL);

		//Phone size
		_width  = Mathf.FloorToInt(Screen.width * AppConfig.Instance.pixelSize);
		_height = Mathf.FloorToInt(Screen.height * AppConfig.Instance.pixelSize);
        
		string _patch = Application.persistentDataPath;
		string _saveImgPath = Path.Combine(_patch, _file_name + ".png");
		
		//Create Ui_tex
		if (ui_texture.material != null) {
			Destroy(ui_texture.material.mainTexture);
			Destroy(ui_texture.material);
		}
		ui_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		ui_texture.transform.localPosition = new Vector3(0f, 0f, 2f);
		ui_texture.transform.localScale = new Vector3(_width, _height, 0f);
		 
		//If file exists turn ui_tex on otherway download img
        if (File.Exists(_saveImgPath))
        {
			byte[] fileData = File.ReadAllBytes(_saveImgPath);
			//Get Image Pixels from fileData
			Texture2D tex = new Texture2D(256, 256); //Temp tex
			tex.LoadImage(fileData);
			ui_texture.material.mainTexture = tex;
			
			//Height
			float aspectRatio = (float)Screen.height/(float)tex.height;
			ui_texture.transform.localScale = new Vector3(tex.width * aspectRatio, tex.height * aspectRatio, 1f) * AppConfig.Instance.pixelSize;
			
			OnImgCompleted();
        }
		else
		{
			StartCoroutine(LoadImage());
		}
	}

	private IEnumerator LoadImage()
	{
		// Remembers which picture this coroutine was started for, so a later DownloadImg call can
		// be detected after the waits.
		string file_name = _file_name;
        if (!string.IsNullOrEmpty(_imageURL))
        {
            WWW loadingImage = null;
			try
			{
                loadingImage = new WWW(_imageURL);
			}
			catch (Exception err)
			{
				throw err;
			}
			if (loadingImage != null)
			{
				yield return loadingImage;
				if (loadingImage.error == null)
				{
					TextureLoadManager textureLoadManager = TextureLoadManager.FindTextureLoadManager();
					TextureLoadManager.TextureUnwrapper textureUnwrapper = textureLoadManager.CreateTextureUnwrapper(loadingImage);
					yield return StartCoroutine(textureUnwrapper.WaitForUnwrapCompletion());
					
					if (file_name != _file_name) {
						// a newer picture was asked for meanwhile: its own download shows and saves it
					}
					else if (textureUnwrapper.Texture.width > 10 && textureUnwrapper.Texture.height > 10) {
						ui_texture.material.mainTexture = textureUnwrapper.Texture;
						float w = ui_texture.material.mainTexture.width;
						float h = ui_texture.material.mainTexture.height;

						float minSide = Mathf.Min(w, h);

						//Save on device
						SaveOnDevice();
						OnImgCompleted();
					}
					else {
						// Failed or tiny downloads still raise ImgDownloaded, so listeners get an
						// answer either way.
						Debug.LogError("StoryImg:: Texture.width=" + textureUnwrapper.Texture.width);
						OnImgCompleted();
					}
				}
				else {
					Debug.LogError("StoryImg:: loadingImage.error=" + loadingImage.error);
					OnImgCompleted();
				}

                loadingImage.Dispose();
                loadingImage = null;
			}
			else {
				Debug.LogError("StoryImg:: loadingImage is NULL! url=" + _imageURL);
			}
			
		}
		yield return 0;
	}

	private void SaveOnDevice() {
		Texture2D tex = new Texture2D(_width, _height, TextureFormat.BGRA32, false);
		tex = ui_texture.material.mainTexture as Texture2D;
		
		// Encode texture into PNG
		byte[] bytes = tex.EncodeToPNG();
		
		// Save texture into file
		string _patch = Application.persistentDataPath;
		string _savePath = Path.Combine(_patch, _file_name + ".png");
		File.WriteAllBytes(_savePath, bytes);

        // Load Image on Scene
        DownloadImg(_img_number);
	}

	private void OnImgCompleted() {
		if (ImgDownloaded != null) {
			GameEventArgs gea = new GameEventArgs();
			gea.int_data = _img_number;
			this.ImgDownloaded(gea);
		}
    }

}
