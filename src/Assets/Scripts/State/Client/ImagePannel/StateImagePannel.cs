/*
 * Shows a frame's images in a cover flow and wires touch gestures to the panel views for the two
 * supported document types. The cover flow is built from the active frame's image contents for the
 * current language. It is rebuilt when a frame loads or the language changes, and cleared when the
 * frame changes or the state exits. Gesture subscriptions made in enter are static and are undone
 * in exit, type by type. Clicked HTML links and text snippets are parsed for page and image
 * markers, which raise a navigation event or queue images for loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// State for the image panel screen, driven by the state machine through enter, onFrameLoaded,
/// onUpdate, onFrameChange, onLanguageChange and exit.
/// </summary>
public class StateImagePannel : IState
{
    /// <summary>
    /// True when the active frame has at most one image for the current language; onUpdate and
    /// reloadScene then skip the per-frame cover flow update.
    /// </summary>
    private bool _singleImage;
    /// <summary>
    /// Cover flow component taken from the scene target; it is published to
    /// model.coverFlow.coverFlow while the state is active.
    /// </summary>
    private ImageCoverFlow _coverFlow;
    
    /// <summary>
    /// The model and view arguments are not used here; the scene is built later, once a frame has
    /// loaded.
    /// </summary>
    public StateImagePannel(MyModel model, MyView view) {
        _coverFlow = null;
        _singleImage = false;
    }
       
    /// <summary>
    /// Only has listeners for the second handled type, where enter routes it to
    /// view.OnHandleLogicEvent; otherwise tryLoadFrame raises nothing.
    /// </summary>
    public event EventHandler<LogicEventArgs> RaiseLogicEvent;

    /// <summary>
    /// Fills the cover flow with the active frame's images, ordered by content index, for the
    /// current language.
    /// </summary>
    private void initScene(MyModel model) {
        M3DP.Frame currFrame;

        // Content from the qcm model takes priority over the current document frame.
        if (model.qcm.currentContent != null)
        {
            currFrame = model.qcm.currentContent;
        }
        else
        {
            currFrame = model.m3dp.getCurrentFrame();
        }

        if (currFrame == null) {
            return;
        }

        // With zero or one image, the cover flow is rendered once and never animated by onUpdate.
        if (currFrame.contentCount (M3DP.Frame.Content.Type.Image, model.param.lang) <= 1) {
            _singleImage = true;
            // Without a target object there is nowhere to render; _singleImage stays true and
            // _coverFlow keeps any earlier value.
            if (!model.scene.objects.target) {
                return;
            }
            _coverFlow = model.scene.objects.target.GetComponent<ImageCoverFlow> ();

            M3DP.Frame.Content contentAddon;
            foreach (M3DP.Frame.Content c in currFrame.getContentListOrderByIndex(M3DP.Frame.Content.Type.Image, model.param.lang)) {
                // When an image has an addon content, its resource is passed as a third argument
                // to addItem.
                if ((contentAddon = currFrame.getContentAddon(c)) != null) {
                    _coverFlow.addItem (c.index, c.resource, contentAddon.resource);
                } else {
                    _coverFlow.addItem (c.index, c.resource);
                }
            }

            // Here the model reference is published before startRender, while the multi-image
            // branch publishes it after the first update.
            model.coverFlow.coverFlow = _coverFlow;
            _coverFlow.startRender ();
        } else {
            _singleImage = false;

            if (model.scene.objects.target) {
                _coverFlow = model.scene.objects.target.GetComponent<ImageCoverFlow>();
                
                M3DP.Frame.Content contentAddon;
                foreach (M3DP.Frame.Content c in currFrame.getContentListOrderByIndex(M3DP.Frame.Content.Type.Image, model.param.lang)) {
                    if ((contentAddon = currFrame.getContentAddon(c)) != null) {
                        _coverFlow.addItem (c.index, c.resource, contentAddon.resource);
                    } else {
                        _coverFlow.addItem (c.index, c.resource);
                    }
                }

                _coverFlow.startRender ();
                // One immediate update so the multi-image layout is placed before the first
                // onUpdate tick.
                _coverFlow.updateCoverflow();

                model.coverFlow.coverFlow = _coverFlow;
            }
        }
    }
    
    /// <summary>
    /// Rebuilds the cover flow for the new language after onLanguageChange has emptied it; single
    /// and multi cases share one path.
    /// </summary>
    private void reloadScene(MyModel model) {
        
        // Same source choice as initScene: qcm content first, then the document's current frame.
        M3DP.Frame currFrame = model.qcm.currentContent != null ? model.qcm.currentContent : model.m3dp.getCurrentFrame();
        if (currFrame == null) {
            return;
        }

        if (currFrame.contentCount (M3DP.Frame.Content.Type.Image, model.param.lang) <= 1) {
            _singleImage = true;
        } else {
            _singleImage = false;
        }
        
        if (model.scene.objects.target) {
            _coverFlow = model.scene.objects.target.GetComponent<ImageCoverFlow>();
            
            M3DP.Frame.Content contentAddon;
            foreach (M3DP.Frame.Content c in currFrame.getContentListOrderByIndex(M3DP.Frame.Content.Type.Image, model.param.lang)) {
                if ((contentAddon = currFrame.getContentAddon(c)) != null) {
                    _coverFlow.addItem (c.index, c.resource, contentAddon.resource);
                } else {
                    _coverFlow.addItem (c.index, c.resource);
                }
            }
            
            _coverFlow.startRender();
            model.coverFlow.coverFlow = _coverFlow;
        }
        
        // The Unity bool check on _coverFlow is false both for null and for a destroyed component.
        if (_singleImage == false && _coverFlow) {
            _coverFlow.updateCoverflow ();
        }
    }
    
    /// <summary>
    /// Clears the published cover flow, then adds the panel views and subscribes their handlers to
    /// FingerGestures' static events according to the document type. Every subscription must be
    /// mirrored in exit, or handlers would keep firing after the state ends and stack on re-entry.
    /// </summary>
    public void enter(MyModel model, MyView view) {
        model.coverFlow.coverFlow = null;

        switch (model.m3dp.m3dp.type) {
            case M3DP.Type.MarketUtil:
                view.add(view.dynamicPannel);
                view.add (view.marketDataView);
            
                FingerGestures.OnFingerTap += view.dynamicPannel.onFingerTapDetected;
                // OnDragMove gets two handlers here, dynamicPannel's and marketDataView's; they
                // are called in subscription order.
                FingerGestures.OnDragMove += view.dynamicPannel.onDragMoveDetected;
                FingerGestures.OnFingerStationaryBegin += view.marketDataView.onStationnaryBeginDetected;
                FingerGestures.OnFingerStationary += view.marketDataView.onStationnaryDetected;
                FingerGestures.OnFingerStationaryEnd += view.marketDataView.onStationnaryEndDetected;
                FingerGestures.OnTwoFingerDragMove += view.dynamicPannel.onDrag2MoveDetected;
                FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
                FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
                FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
                FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;
                FingerGestures.OnFingerLongPress += view.dynamicPannel.onFingerLongPressDetected;

                view.dynamicPannel.RaiseInputEvent += view.OnHandleInputEvent;
                view.marketDataView.RaiseInputEvent += view.OnHandleInputEvent;
                view.marketDataView.RaiseLogicEvent += view.OnHandleLogicEvent;
                break;

            case M3DP.Type.ZallanexTemplate01:
                view.add(view.dynamicPannel);
                view.add (view.marketDataView);

                // The lightbox indexer and gallery are children of marketDataView, so exit removes
                // them from it.
                view.marketDataView.add(view.imageLightboxIndexerView);
                view.marketDataView.add(view.imageLightboxGalleryView);

                FingerGestures.OnDragMove += view.dynamicPannel.onDragMoveDetected;
                FingerGestures.OnFingerTap += view.marketDataView.onFingerTapDetected;
                FingerGestures.OnFingerStationaryBegin += view.marketDataView.onStationnaryBeginDetected;
                FingerGestures.OnFingerStationary += view.marketDataView.onStationnaryDetected;
                FingerGestures.OnFingerStationaryEnd += view.marketDataView.onStationnaryEndDetected;
                FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
                FingerGestures.OnTwoFingerDragMove += view.dynamicPannel.onDrag2MoveDetected;
                FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
                FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
                FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;
                FingerGestures.OnDragBegin += view.imageLightboxIndexerView.onDragBeginDetected;
                FingerGestures.OnDragMove += view.imageLightboxIndexerView.onDragMoveDetected;
                FingerGestures.OnDragEnd += view.imageLightboxIndexerView.onDragEndDetected;
                FingerGestures.OnDragMove += ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onDragMoveDetected;
                FingerGestures.OnFingerLongPress += view.dynamicPannel.onFingerLongPressDetected;
            
                // Connects this state's goNextFrame events from tryLoadFrame to the view.
                RaiseLogicEvent += view.OnHandleLogicEvent;
                view.dynamicPannel.RaiseInputEvent += view.OnHandleInputEvent;
                view.marketDataView.RaiseInputEvent += view.OnHandleInputEvent;
                view.marketDataView.RaiseLogicEvent += view.OnHandleLogicEvent;
                view.imageLightboxIndexerView.RaiseLogicEvent += view.OnHandleLogicEvent;
                break;
            default:
                // Nothing to do
                break;
        }
    }
    
    /// <summary>
    /// Builds the cover flow first, then renders the frame text, then shows the cover flow view.
    /// </summary>
    public void onFrameLoaded(MyModel model, MyView view) {
        initScene (model);
        
        model.scene.renderFrameText (model, view);

        view.add(view.coverFlowView);
    }
    
    /// <summary>
    /// Only empties the cover flow; it is refilled by initScene when the next frame finishes
    /// loading.
    /// </summary>
    public void onFrameChange(MyModel model, MyView view) {
        // The cast to object compares the plain reference and bypasses Unity's overloaded null
        // check.
        if ((object)_coverFlow != null) {
            _coverFlow.removeAll();
        }
    }

    /// <summary>
    /// Tears down in the reverse direction of enter and onFrameLoaded: model reference, frame text,
    /// cover flow items and view, then the type-specific gesture and event wiring.
    /// </summary>
    public void exit(MyModel model, MyView view) {
        model.coverFlow.coverFlow = null;
        
        model.scene.destroyFrameText (model);
        if ((object)_coverFlow != null) {
            _coverFlow.removeAll();
        }
        
        view.remove(view.coverFlowView);

        switch (model.m3dp.m3dp.type) {
            case M3DP.Type.MarketUtil:
                FingerGestures.OnFingerTap -= view.dynamicPannel.onFingerTapDetected;
                FingerGestures.OnDragMove -= view.dynamicPannel.onDragMoveDetected;
                FingerGestures.OnFingerStationaryBegin -= view.marketDataView.onStationnaryBeginDetected;
                FingerGestures.OnFingerStationary -= view.marketDataView.onStationnaryDetected;
                FingerGestures.OnFingerStationaryEnd -= view.marketDataView.onStationnaryEndDetected;
                FingerGestures.OnTwoFingerDragMove -= view.dynamicPannel.onDrag2MoveDetected;
                FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
                FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
                FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
                FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;
                FingerGestures.OnFingerLongPress -= view.dynamicPannel.onFingerLongPressDetected;

                view.marketDataView.RaiseInputEvent -= view.OnHandleInputEvent;
                view.marketDataView.RaiseLogicEvent -= view.OnHandleLogicEvent;
                view.dynamicPannel.RaiseInputEvent -= view.OnHandleInputEvent;

                view.remove(view.marketDataView);
                view.remove(view.dynamicPannel);
                break;

            case M3DP.Type.ZallanexTemplate01:
                FingerGestures.OnFingerTap -= view.dynamicPannel.onFingerTapDetected;
                FingerGestures.OnDragMove -= view.dynamicPannel.onDragMoveDetected;
                FingerGestures.OnFingerTap -= view.marketDataView.onFingerTapDetected;
                FingerGestures.OnFingerStationaryBegin -= view.marketDataView.onStationnaryBeginDetected;
                FingerGestures.OnFingerStationary -= view.marketDataView.onStationnaryDetected;
                FingerGestures.OnFingerStationaryEnd -= view.marketDataView.onStationnaryEndDetected;
                FingerGestures.OnTwoFingerDragMove -= view.dynamicPannel.onDrag2MoveDetected;
                FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
                FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
                FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
                FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;
                FingerGestures.OnDragBegin -= view.imageLightboxIndexerView.onDragBeginDetected;
                FingerGestures.OnDragMove -= view.imageLightboxIndexerView.onDragMoveDetected;
                FingerGestures.OnDragEnd -= view.imageLightboxIndexerView.onDragEndDetected;
                FingerGestures.OnDragMove -= ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onDragMoveDetected;
                FingerGestures.OnFingerLongPress -= view.dynamicPannel.onFingerLongPressDetected;
            
                RaiseLogicEvent -= view.OnHandleLogicEvent;
                view.marketDataView.RaiseInputEvent -= view.OnHandleInputEvent;
                view.marketDataView.RaiseLogicEvent -= view.OnHandleLogicEvent;
                view.dynamicPannel.RaiseInputEvent -= view.OnHandleInputEvent;
                view.imageLightboxIndexerView.RaiseLogicEvent -= view.OnHandleLogicEvent;

                view.remove(view.marketDataView);
                view.remove(view.dynamicPannel);
            
                // The lightbox views are detached from marketDataView after it is removed from the
                // root view.
                view.marketDataView.remove (view.imageLightboxIndexerView);
                view.marketDataView.remove (view.imageLightboxGalleryView);
                break;

            default:
                // Nothing to do
                break;
        }
    }

    public void onUpdateView(MyModel model, MyView view) {
    }

    /// <summary>
    /// Empties the current items before reloadScene adds those of the new language.
    /// </summary>
    public void onLanguageChange(MyModel model, MyView view) {
        if ((object)_coverFlow != null) {
            _coverFlow.removeAll();
        }
        reloadScene (model);
    }

    /// <summary>
    /// Runs each frame; does nothing until the scene reports loading done, and only animates the
    /// multi-image cover flow.
    /// </summary>
    public void onUpdate(MyModel model, MyView view) {
        if (!model.scene.loadingDone) {
            return;
        }
        
        if (_singleImage == false && _coverFlow) {
            _coverFlow.updateCoverflow ();
        }
    }
    
    /// <summary>
    /// Cuts a window of up to 20 characters that starts 10 characters before idx, clamped at 0, and
    /// parses it. For text of length 40 and idx 25 the window is characters 15 to 34. For length 30
    /// and idx 25, beginIdx is 15 and only 15 characters remain, so len is 15. A marker is
    /// recognised only if it begins exactly at the window start.
    /// </summary>
    public void parseText(MyModel model, MyView view, int idx, CCText text) {
        int beginIdx = idx;
        beginIdx -= 10;
        if (beginIdx < 0) {
            beginIdx = 0;
        }
        
        int len;
        string txt = text.Text;
        if ((txt.Length - beginIdx) < 20) {
            len = txt.Length - beginIdx;
        } else {
            len = 20;
        }
        txt = txt.Substring(beginIdx, len);
        
        parseText(model, view, txt);
    }

    /// <summary>
    /// Dispatches on the prefix: "#page#" (6 characters) carries a page number and "#img#" (5
    /// characters) an image designation. For example "#page#12" passes "12" to tryLoadFrame. Text
    /// with neither prefix is ignored.
    /// </summary>
    public void parseText(MyModel model, MyView view, string text) {
        if (text.StartsWith("#page#")) {
            tryLoadFrame(model, view, text.Substring(6));
        } else if (text.StartsWith("#img#")) {
            tryOpenImage(model, view, text.Substring(5));
        }
    }
    
    /// <summary>
    /// Turns an absolute page number into a position among the current frame's section siblings.
    /// Non-numeric text is ignored.
    /// </summary>
    private void tryLoadFrame(MyModel model, MyView view, string page) {
        int idx, offset;
        if (int.TryParse(page, out offset)) {
            M3DP.Frame curr = model.m3dp.getCurrentFrame();
            M3DP.Frame parent = model.m3dp.m3dp.getParentCover(curr);
            List<M3DP.Frame> sibblings = model.m3dp.m3dp.getSectionItems(parent);
            // With parent.pageId 10 and page 12, idx is 1 + 12 - 10 = 3; the nav index is set to 2
            // and the event targets sibblings[3].
            idx = 1 + offset - parent.pageId;

            // Index 0 and indexes past the sibling list are rejected, so nothing moves for
            // out-of-range pages.
            if (idx > 0 && idx < sibblings.Count) {
                view.marketDataView.updateNavIndex(idx-1, false);
                if (RaiseLogicEvent != null) {
                    RaiseLogicEvent(this, new LogicEventArgs(LogicEventArgs.Type.goNextFrame){frameId = sibblings[idx].id});
                }
            }
        }
    }
    
    /// <summary>
    /// Searches contents in every frame of the document, not only the current one.
    /// </summary>
    private void tryOpenImage(MyModel model, MyView view, string designation) {
        foreach (M3DP.Frame f in model.m3dp.m3dp.frames) {
            List<M3DP.Frame.Content> contents = f.contents.FindAll(c => {
                // A content matches when its designation equals the given text or starts with it.
                return c.designation.CompareTo(designation) == 0 || c.designation.StartsWith(designation);
            });
            
            foreach (M3DP.Frame.Content content in contents) {
                // Each match is added to the image data, marked changed and triggers loadAll, once
                // per matching content.
                model.imageData.addImage(content.resource);
                model.imageData.changed = true;
                model.imageData.loadAll();
            }
        }
    }
    
    //
    // Input handling
    //
    public void onInputMouseLeftClick(InputEventArgs args, MyModel model, MyView view) {
        // Only clicks from marketDataView are checked for links in the rendered HTML text.
        if (args.senderComponent == view.marketDataView) {
            string szLink;
            TextDisplayer txtDisplayer = model.scene.textDisplayer.GetComponent<TextDisplayer>();
            if (txtDisplayer) {
                HtmlBehaviour htmlBehaviour;
                if (txtDisplayer._textRenderer.GetComponent<HtmlBehaviour>()) {
                    htmlBehaviour = txtDisplayer._textRenderer.GetComponent<HtmlBehaviour>();
                    // Converts the click point into coordinates local to the HTML renderer by
                    // subtracting its position and border offsets; GetLink returns null when
                    // nothing is hit.
                    szLink = htmlBehaviour.compiler.GetLink((int)args.oPoint.x - (htmlBehaviour.x + htmlBehaviour.borderX), (int)args.oPoint.y - (htmlBehaviour.y + htmlBehaviour.borderY));
                    if (szLink != null) {
                        parseText(model, view, szLink);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The remaining input callbacks have no behaviour in this state.
    /// </summary>
    public void onInputMouseLeft2Click(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputMouseRightClick(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputMouseLeftStationnary(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputDragStart(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputDragMove(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputDragRightMove(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputDragEnd(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputDrag2Move(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputZoomIn(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputZoomOut(InputEventArgs args, MyModel model, MyView view) {
    }
    public void onInputRotation(InputEventArgs args, MyModel model, MyView view) {
    }
    
    public void onInputLongPress(InputEventArgs args, MyModel model, MyView view) {
    }
    
    public void onInputLongPress3(InputEventArgs args, MyModel model, MyView view) {
    }
    
}
