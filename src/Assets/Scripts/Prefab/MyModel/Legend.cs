/*
 * Keeps the hidden and highlighted state of legend parts, each held in _listParts, in step with
 * their 3D objects. Hiding swaps the renderer materials of a part's child parts to the part's
 * invisible set, and unhiding puts back the stored set. Each mode-driven method handles One (parts
 * whose label or objectName equals the given string), OnlyOne (matches get the action and all
 * other parts get the reverse), All, and None (every part gets the reverse action). startModeOnlyU
 * and stopModeOnlyU use these methods to show a single part, and reloadPartContent rebuilds the
 * list and its texts for the current frame.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using static M3DP;
using UnityEngine;
partial class MyModel
{
    public partial class Legend 
    {
        /// <summary>
        /// Passes an empty label, so One and OnlyOne match only parts whose label or objectName is
        /// empty; None and All ignore the label.
        /// </summary>
        public void unhighlightPartObject(HighlightMode mode)
        {
            unhighlightPartObject(mode, string.Empty);
        }

        /// <summary>
        /// Only changes a part whose isObjectHighlight flag differs from the target. None calls
        /// highlightPartObject on every part not yet flagged. One unhighlights the matching flagged
        /// parts. All unhighlights every flagged part.
        /// </summary>
        public void unhighlightPartObject(HighlightMode mode, string label)
        {
            foreach (Part part in _listParts)
            {
                switch (mode)
                {
                    case HighlightMode.None:
                        if (!part.isObjectHighlight)
                        {
                            highlightPartObject(part);
                        }
                        break;
                        
                    case HighlightMode.One:
                        if ((part.label == label || part.objectName == label) && part.isObjectHighlight)
                        {
                            unhighlightPartObject(part);
                        }
                        break;
                        
                    case HighlightMode.OnlyOne:
                        // A part counts as a match when either its label or its objectName equals
                        // the string. A non-match must differ in both, so a matching part that is
                        // not highlighted is left untouched.
                        if ((part.label == label || part.objectName == label) && part.isObjectHighlight)
                        {
                            unhighlightPartObject(part);
                        }
                        else if (part.label != label && part.objectName != label && !part.isObjectHighlight)
                        {
                            highlightPartObject(part);
                        }
                        break;
                        
                    case HighlightMode.All:
                        if (part.isObjectHighlight)
                        {
                            unhighlightPartObject(part);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Linear count of flagged parts; resetVisualEffects skips the unhide pass when it is zero.
        /// </summary>
        public int hiddenPartObjectCount()
        {
            int count = 0;
            foreach (Part part in _listParts)
            {
                if (part.isHidden) count++;
            }
            return count;
        }
        
        
        public void hidePartObject(HighlightMode mode)
        {
            hidePartObject(mode, string.Empty);
        }
        
        /// <summary>
        /// Sets the flag on root but swaps materials only on the GameObjects of root.parts, never
        /// on root's own gameObject. A root with an empty parts list just becomes flagged.
        /// </summary>
        private void hidePartObject(Part root)
        {
            root.isHidden = true;
            foreach (var part in root.parts)
            {
                // Unity's bool conversion is false for null or destroyed objects, so children
                // without a live object or renderer are skipped.
                if (part.gameObject && part.gameObject.renderer)
                {
                    var hl = part.gameObject.GetComponent<HighlightableObject>();
                    // The materials array is assigned last, so it decides every slot the single
                    // material assignment may have set.
                    part.gameObject.renderer.material = part.invisibleMaterial;
                    part.gameObject.renderer.materials = part.invisibleMaterials;
                    if (hl) hl.ReinitMaterials();
                }
            }
        }
        
        private void unhidePartObject(Part root)
        {
            root.isHidden = false;
            foreach (var part in root.parts)
            {
                if (part.gameObject && part.gameObject.renderer)
                {
                    // Restores the stored materials; if tmpMaterial and tmpMaterials were never
                    // filled, the renderer gets null assigned.
                    part.gameObject.renderer.material = part.tmpMaterial;
                    part.gameObject.renderer.materials = part.tmpMaterials;
                    HighlightableObject hl = part.gameObject.GetComponent<HighlightableObject>();
                    // Decides from root's highlight flag, not the child's. If root is not
                    // highlighted, an existing HighlightableObject gets Die. If root is
                    // highlighted and the child has none, highlightPartObject runs on the child.
                    // Otherwise the existing component gets ReinitMaterials.
                    if (!root.isObjectHighlight)
                    {
                        if (hl) hl.Die();
                    }
                    else if (!hl)
                    {
                        highlightPartObject(part);
                    }
                    else if (hl) 
                    {   
                        hl.ReinitMaterials();
                    }
                }
            }
        }
        
        /// <summary>
        /// None unhides every hidden part, One hides matching visible parts, and All hides every
        /// visible part. The isHidden checks mean a part's materials are swapped only when its
        /// state changes.
        /// </summary>
        public void hidePartObject(HighlightMode mode, string label)
        {
            foreach (Part part in _listParts)
            {
                switch (mode)
                {
                    case HighlightMode.None:
                        if (part.isHidden)
                        {
                            unhidePartObject(part);
                        }
                        break;
                        
                    case HighlightMode.One:
                        if ((part.label == label || part.objectName == label) && !part.isHidden)
                        {
                            hidePartObject(part);
                        }
                        break;
                        
                    case HighlightMode.OnlyOne:
                        // OnlyOne hides matches and unhides every other hidden part. A part equal
                        // in either label or objectName counts as a match, and a matching part
                        // that is already hidden stays as it is.
                        if ((part.label == label || part.objectName == label) && !part.isHidden)
                        {
                            hidePartObject(part);
                        }
                        else if (part.label != label && part.objectName != label && part.isHidden)
                        {
                            unhidePartObject(part);
                        }
                        break;
                        
                    case HighlightMode.All:
                        if (!part.isHidden)
                        {
                            hidePartObject(part);
                        }
                        break;
                }
            }
        }

        public void unhidePartObject(HighlightMode mode)
        {
            unhidePartObject(mode, string.Empty);
        }

        /// <summary>
        /// Mirror of hidePartObject(mode, label): None hides every visible part, One and All unhide
        /// hidden parts, and OnlyOne shows matches while hiding the rest.
        /// </summary>
        public void unhidePartObject(HighlightMode mode, string label)
        {
            foreach (Part part in _listParts)
            {
                switch (mode)
                {
                    case HighlightMode.None:
                        if (!part.isHidden)
                        {
                            hidePartObject(part);
                        }
                        break;
                        
                    case HighlightMode.One:
                        if ((part.label == label || part.objectName == label) && part.isHidden)
                        {
                            unhidePartObject(part);
                        }
                        break;
                        
                    case HighlightMode.OnlyOne:
                        // Example: parts labelled "Wheel" (hidden) and "Door" (visible) with label
                        // "Wheel" end with Wheel shown and Door hidden.
                        if ((part.label == label || part.objectName == label) && part.isHidden)
                        {
                            unhidePartObject(part);
                        }
                        else if (part.label != label && part.objectName != label && !part.isHidden)
                        {
                            hidePartObject(part);
                        }
                        break;
                        
                    case HighlightMode.All:
                        if (part.isHidden)
                        {
                            unhidePartObject(part);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the flag first. Then it calls the label and object highlight methods with None,
        /// each only when its count is above zero. Finally it shows the parts whose label or
        /// objectName equals part.label and hides every other part.
        /// </summary>
        public void startModeOnlyU(Part part)
        {
            _modeOnlyUActive = true;
            if (highlightPartLabelCount() > 0)
            {
                hightlightPartLabel(HighlightMode.None);
            }
            if (highlightPartObjectCount() > 0)
            {
                highlightPartObject(HighlightMode.None);
            }
            unhidePartObject(HighlightMode.OnlyOne, part.label);
        }

        /// <summary>
        /// Unhides every hidden part, which also re-applies each part's highlight state through
        /// unhidePartObject(Part).
        /// </summary>
        public void stopModeOnlyU()
        {
            _modeOnlyUActive = false;
            unhidePartObject(HighlightMode.All);
        }

        /// <summary>
        /// Order matters: stopping the only-one mode unhides every part first. Then the label
        /// highlight call runs, and the final None pass unhides anything still hidden.
        /// </summary>
        public void resetVisualEffects(MyModel model)
        {
            if (_modeOnlyUActive)
            {
                stopModeOnlyU();
            }
            if (highlightPartLabelCount() > 0)
            {
                hightlightPartLabel(HighlightMode.None);
            }
            if (hiddenPartObjectCount() > 0)
            {
                hidePartObject(HighlightMode.None);
            }
        }

        /// <summary>
        /// Only ids of zero or more get popup.destroy, so a value below zero marks a part with no
        /// popup window.
        /// </summary>
        public void unload(MyModel model)
        {
            foreach (Part part in _listParts)
            {
                if (part.popupWindowId >= 0) model.popup.destroy(part.popupWindowId);
            }
            _listParts.Clear();
        }

        public void reloadPartContent(MyModel model, MyView view)
        {
            global::M3DP.Frame f = model.m3dp.getCurrentFrame();
            // When the current frame's first question names a content frame (id other than -1),
            // the legend is built from that frame instead; f.questions must not be null here.
            if (f.questions.Count > 0 && f.questions[0].content_frame_id != -1)
                f = model.m3dp.m3dp.getFrame(f.questions[0].content_frame_id);
            model.legend.unload(model);
            model.loadLegend(f, view);
            // For each popup window set new content
            foreach (Part part in _listParts)
            {
                // Only parts flagged used and linked to XML data get a refreshed title in
                // model.param.lang. A popup gets new description text only when find returns a
                // window for the part's id.
                if (part.used && part.refPart != null)
                {
                    part.label = part.refPart.getTitle(model.param.lang);
                    if (model.popup.find(part.popupWindowId) != null)
                        model.popup.find(part.popupWindowId).text = part.refPart.getDescription(model.param.lang);
                }
            }
        }
        
        public bool modeOnlyUActive
        {
            get { return _modeOnlyUActive; }
            set { _modeOnlyUActive = value; }
        }
        
        public bool isActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }
        
        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        public global::M3DP.Title title
        {
            get { return _title; }
            set { _title = value; }
        }

        public global::M3DP.Legend refLegend
        {
            get { return _refLegend; }
            set { _refLegend = value; }
        }
        
        public List<Part> listParts
        {
            get { return _listParts; }
            set { _listParts = value; }
        }

        public Material invisibleDefaultMaterial
        {
            get { return _invisibleMaterial; }
            set { _invisibleMaterial = value; }
        }

        public Material highlightDefaultMaterial
        {
            get { return _highlightMaterial; }
            set { _highlightMaterial= value; }
        }
        
        /// <summary>
        /// The meaning of None is the reverse of each method's action; OnlyOne applies the action
        /// to matches and its reverse to all other parts.
        /// </summary>
        public enum HighlightMode
        {
            None, OnlyOne, One, All
        }
        
        /// <summary>
        /// One legend entry. It has flags read by the mode methods, the label and objectName that
        /// labels are matched against, and two material sets. Its child Parts own the GameObjects
        /// whose renderers are swapped.
        /// </summary>
        public class Part
        {
            private bool _used;
            private bool _hasHotspot;
            private bool _isHidden;
            private bool _isObjectHighlight;
            private bool _isLabelHighlight;
            
            private string _objectName;
            private string _label;
            
            private Rect _itemRect;

            /// <summary>
            /// Assigned to the child renderers by hidePartObject(Part).
            /// </summary>
            private Material _invisibleMaterial;
            private Material[] _invisibleMaterials;
            /// <summary>
            /// Assigned back by unhidePartObject(Part), so these must hold the materials to show.
            /// </summary>
            private Material _tmpMaterial;
            private Material[] _tmpMaterials;
            
            private global::M3DP.Legend.Part _refPart; // data from xml of the 3dp-m package
            private GameObject _gameObject;
            /// <summary>
            /// Starts at 0 in the constructor; unload calls popup.destroy for any value of 0 or
            /// more.
            /// </summary>
            private int _popupWindowId;
            private int _gameObjectCount;
            /// <summary>
            /// Children whose GameObjects are the ones actually hidden, unhidden and highlighted.
            /// </summary>
            private List<Part> _parts;
            
            public Part()
            {
                _used = false;
                _isHidden = false;
                _isObjectHighlight = false;
                _isLabelHighlight = false;
                _objectName = string.Empty;
                _label = string.Empty;
                _itemRect = new Rect();
                _invisibleMaterial = null;
                _invisibleMaterials = null;
                _tmpMaterial = null;
                _tmpMaterials = null;
                _refPart = null;
                _gameObject = null;
                _popupWindowId = 0;
                _gameObjectCount = 0;
                _parts = new List<Part>();
            }

            public bool used
            {
                get { return _used; }
                set { _used = value; }
            }

            public bool hasHotspot
            {
                get { return _hasHotspot; }
                set { _hasHotspot = value; }
            }

            public bool isHidden
            {
                get { return _isHidden; }
                set { _isHidden = value; }
            }

            public bool isObjectHighlight
            {
                get { return _isObjectHighlight; }
                set { _isObjectHighlight = value; }
            }

            public bool isLabelHighlight
            {
                get { return _isLabelHighlight; }
                set { _isLabelHighlight = value; }
            }

            public string objectName
            {
                get { return _objectName; }
                set { _objectName = value; }
            }

            public string label
            {
                get { return _label; }
                set { _label = value; }
            }

            public Rect itemRect
            {
                get { return _itemRect; }
                set { _itemRect = value; }
            }

            public Material invisibleMaterial
            {
                get { return _invisibleMaterial; }
                set { _invisibleMaterial = value; }
            }

            public Material[] invisibleMaterials
            {
                get { return _invisibleMaterials; }
                set { _invisibleMaterials = value; }
            }

            public Material tmpMaterial
            {
                get { return _tmpMaterial; }
                set { _tmpMaterial = value; }
            }

            public Material[] tmpMaterials
            {
                get { return _tmpMaterials; }
                set { _tmpMaterials = value; }
            }

            public global::M3DP.Legend.Part refPart
            {
                get { return _refPart; }
                set { _refPart = value; }
            }

            public GameObject gameObject
            {
                get { return _gameObject; }
                set { _gameObject = value; }
            }

            public int popupWindowId
            {
                get { return _popupWindowId; }
                set { _popupWindowId = value; }
            }

            public int gameObjectCount
            {
                get { return _gameObjectCount; }
                set { _gameObjectCount = value; }
            }

            public List<Part> parts
            {
                get { return _parts; }
                set { _parts = value; }
            }
            
        }
    }
}
