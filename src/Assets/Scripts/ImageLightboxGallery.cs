/*
 * Streams image textures into the shared model one at a time. Awake finds the controller's model
 * and fills in the loading and close-icon textures if they are missing. Each Update picks the
 * first image in the model's list not yet marked loaded, or else the lightbox selection if it has
 * no texture, loads it synchronously through the model and raises the model's changed flag. The
 * coroutines do the same job asynchronously from PNG files in the streaming assets folder, and
 * loadImageData also clears _imgToLoad, which Update uses as a gate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ImageLightboxGallery : MonoBehaviour {
    #region members
    private MyModel _model;
    /// <summary>
    /// Image currently being loaded; Update starts nothing while it is non-null.
    /// </summary>
    private MyModel.ImageData.Image _imgToLoad;
    #endregion members

    #region monoBehaviour
    void OnEnable() {
        // Reset on each enable so the Update gate starts open.
        _imgToLoad = null;
    }

    void OnDestroy() {
    }

    // Use this for initialization
    void Awake () {
        GameObject controller;
        if((controller = GameObject.FindGameObjectWithTag("GameController")) != null)
        {
            // retrieving model 
            _model = controller.GetComponent<MyController>().model;

            if (_model.imageData.loadingTexture == null)
            {
                _model.imageData.loadingTexture = _model.loadTexture("loading");
            }

            if (_model.imageData.closeIconTexture == null)
            {
                _model.imageData.closeIconTexture = _model.loadTexture("closeIcon");
            }
        }
        else
        {
            // Without a tagged controller the model stays null and Update does nothing.
            _model = null;
        }
    }



    void Update() {
       
        if(_model != null && _imgToLoad == null) {
            MyModel.ImageData.Image toLoad = null;
            _model.imageData.listImgs.ForEach(delegate (MyModel.ImageData.Image img) {
                // Only the first unloaded image in list order is kept, so at most one image loads
                // per frame.
                if(img.isLoaded == false && toLoad == null) {
                    toLoad = img;
                }
            });

            // The lightbox selection is considered only once every list image is marked loaded.
            if(toLoad == null && _model.imageData.lightboxSelection != null && _model.imageData.lightboxSelection.texture == null)
            {
                toLoad = _model.imageData.lightboxSelection;
            }

            if (toLoad != null && 
                ((_imgToLoad == null)|| (_imgToLoad != null && _imgToLoad != toLoad))) {

				GC.Collect();
                _imgToLoad = toLoad;
                // Marked loaded before loading, so the next frame's scan moves on to the following
                // image even if loadTexture returns null.
                toLoad.isLoaded = true;
                toLoad.textureLoadPending = false;

                toLoad.texture = _model.loadTexture(toLoad.assetName);

                    _imgToLoad = null;

                    _model.imageData.changed = true;
            }
		}
	}
    #endregion monoBehaviour

    #region coroutine
    IEnumerator initLoadTexture(String assetName)
    {
        // Builds a file URL to assetName plus .png under the streaming assets folder.
        WWW www = new WWW("file://" + Path.Combine(Application.streamingAssetsPath, assetName + ".png"));

        yield return www;

        // The texture is taken only when the request finished without error; otherwise the
        // existing loading texture is left as is.
        if (www.isDone && www.error == null) {
            _model.imageData.loadingTexture = www.textureNonReadable;
        }

        if (www.texture != null)
        {
            Debug.Log("Loading asset '" + assetName + "' succeeded.");
        }
        else
        {
            Debug.Log("Loading asset '" + assetName + "' failed (err: " + www.error + ").");
        }

        _model.imageData.changed = true;
        www.Dispose();
        www = null;
    }

    IEnumerator initCloseTexture(String assetName)
    {
        WWW www = new WWW("file://" + Path.Combine(Application.streamingAssetsPath, assetName + ".png"));

        yield return www;

        if (www.isDone && www.error == null)
        {
            _model.imageData.closeIconTexture = www.textureNonReadable;
        }

        if (www.texture != null)
        {
            Debug.Log("Loading asset '" + assetName + "' succeeded.");
        }
        else
        {
            Debug.Log("Loading asset '" + assetName + "' failed (err: " + www.error + ").");
        }

        _model.imageData.changed = true;
        www.Dispose();
        www = null;
    }

    IEnumerator loadImageData(MyModel.ImageData.Image img) {
        WWW www = new WWW("file://" + Path.Combine(Application.streamingAssetsPath, img.assetName + ".png"));

        yield return www;
        if (www.isDone && www.error == null) {
            img.texture = www.textureNonReadable;
        }

        if (img.texture != null)
        {
            Debug.Log("Loading asset '" + img.assetName + "("+ www.texture.width + "x" + www.texture.height + ")' succeeded.");
        }
        else
        {
            Debug.Log("Loading asset '" + img.assetName + "' failed (err: " + www.error + ").");
        }

        // Clearing _imgToLoad reopens the Update gate, and the changed flag tells readers of the
        // model to refresh.
        img.textureLoadPending = false;
        _imgToLoad = null;

        _model.imageData.changed = true;
        www.Dispose();
        www = null;
    }
    #endregion coroutine
}
