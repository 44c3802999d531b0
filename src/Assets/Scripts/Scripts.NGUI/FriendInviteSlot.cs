/*
 * Shows one friend in an invite list with a selectable check mark and a photo. Clicks toggle the
 * selection through the ClickSender, which is subscribed on enable and unsubscribed on disable,
 * and SelectMe(bool) sets it directly. ShowUser stores the friend's id and URL, adds a UITexture
 * widget and starts LoadImage, which downloads the photo and crops it to a centred square.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendInviteSlot : MonoBehaviour
{

    public GameObject name_txt_go;
    public GameObject check_mark_go;
    
    public string user_id;

    private bool _is_selected;
    private string _imageURL;

    private UITexture ui_texture;

    public bool Is_selected
    {
        get
        {
            return _is_selected;
        }
    }

    void OnEnable()
    {
        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.MouseClick += SelectMe;
    }

    private void SelectMe(ClickSenderEvent cse)
    {
        // Each click flips the selection and the check mark with it.
        _is_selected = !_is_selected;

        NGUITools.SetActive(check_mark_go, _is_selected);
    }

    public void SelectMe(bool b)
    {
        _is_selected = b;
        NGUITools.SetActive(check_mark_go, b);
    }

    public void ShowUser(string user_name, string photo_url, string friend_id)
    {
        UILabel up_lab = name_txt_go.GetComponent<UILabel>();
        up_lab.text = user_name;
        user_id = friend_id;
        _imageURL = photo_url;
        // Each call adds a new UITexture child, 46 units square and placed at z -1.
        ui_texture = NGUITools.AddWidget<UITexture>(gameObject);
        ui_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        ui_texture.transform.localPosition = new Vector3(0, 0, -1);
        ui_texture.transform.localScale = new Vector3(46, 46, 0);
        StartCoroutine(LoadImage());               
    }

    private IEnumerator LoadImage()
    {
        // With a null or empty URL nothing is downloaded and the texture stays blank.
        if (!string.IsNullOrEmpty(_imageURL))
        {
            WWW loadingImage = null;
            try
            {
                loadingImage = new WWW(_imageURL);
            }
            catch (System.Exception err)
            {
                throw err;
            }
            if (loadingImage != null)
            {
                yield return loadingImage;
                if (loadingImage.error == null)
                {
                    Texture2D texture = loadingImage.texture;
                    // Images 10 pixels or smaller on either side are ignored.
                    if (texture.width > 10 && texture.height > 10)
                    {
                        ui_texture.material.mainTexture = texture;
                        int w = ui_texture.material.mainTexture.width;
                        int h = ui_texture.material.mainTexture.height;
                        // Scaling the longer axis down shows a square crop; 200x100 gives (0.5, 1)
                        // and 100x200 gives (1, 0.5).
                        float minSide = Mathf.Min(w, h);
                        if (h == minSide)
                        {
                            ui_texture.material.mainTextureScale = new Vector2(minSide / w, 1);
                        }
                        else
                        {
                            ui_texture.material.mainTextureScale = new Vector2(1, minSide / h);
                        }
                    }
                }
                // The request is disposed whether or not it reported an error.
                loadingImage.Dispose();
                loadingImage = null;
            }
        }
        yield return 0;
    }

    private void OnDisable()
    {
        ClickSender cs = gameObject.GetComponent<ClickSender>();
        cs.MouseClick -= SelectMe;
    }
}
