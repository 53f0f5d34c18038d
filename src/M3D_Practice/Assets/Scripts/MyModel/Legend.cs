/*
 * Keeps the legend's list of parts, each pairing a scene object name with a display label. Each
 * part has two separate highlight flags, one for its label in the legend and one for its 3D
 * objects. init must run first to size legend items from the display's legend rectangle and load
 * the legend materials. The highlight methods share one mode scheme: None clears, One adds
 * matches, OnlyOne sets matches and clears the rest, and All sets every part. Object highlighting
 * also adds or removes a HighlightableObject on each sub-part's game object.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MyModel {

	public partial class Legend {

                private global::M3DP.Title              _title;
		private global::M3DP.Legend             _refLegend;

                private bool                    _isActive;
                private bool                    _modeOnlyUActive;
                private string                  _name;
                private Material                _invisibleMaterial;
                private Material                _highlightMaterial;
                private List<Part>              _listParts;

		public Legend () {
			_isActive        = false;
                        _modeOnlyUActive = false;
                        _name            = string.Empty;

			_refLegend       = null;
                        _listParts       = new List<Part>();
                }
                /// <summary>
                /// Item sizes derive from the legend rectangle: 15 items fit its height, and
                /// padding is taken from both sides. With a 600-high, 200-wide rect and padding 4,
                /// itemMaxHeight is 40, itemHeight 32, itemWidth 192 and switchSize 40.
                /// </summary>
                public void init (MyModel model) {
                        model.param.legend.defaultHeight = model.display.legendFullRect.height;
                        model.param.legend.itemMaxWidth  = model.display.legendFullRect.width;
                        model.param.legend.itemMaxHeight = model.display.legendFullRect.height / 15f;
                        model.param.legend.itemWidth     = model.param.legend.itemMaxWidth  - 2f * model.param.legend.itemPadding;
                        model.param.legend.itemHeight    = model.param.legend.itemMaxHeight - 2f * model.param.legend.itemPadding;
                        model.param.legend.switchSize    = model.param.legend.itemMaxHeight;
                        _invisibleMaterial               = model.loadMaterial("LegendInvisibleMaterial");
                        _highlightMaterial               = model.loadMaterial("LegendHighlightMaterial");
                }
		/// <summary>
		/// Only the list is cleared; highlight components already added to scene objects stay on
		/// them.
		/// </summary>
		public void empty () {
			_listParts.Clear();
		}
                /// <summary>
                /// No duplicate check is made: a second part with the same objectName is added, and
                /// lookups by entitle return the earlier one.
                /// </summary>
                public Part addPart (string objectName, string label) {
                        Part part = new Part();
                        part.objectName = objectName;
                        part.label      = label;
                        _listParts.Add(part);
                        return part;
                }
                public int partCount() {
                        return _listParts.Count;
                }
                /// <summary>
                /// Matches by objectName only, and the first match wins; returns null when absent.
                /// </summary>
                public Part getPartFromEntitle (string entitle) {
                        foreach (Part part in _listParts) {
                                if (part.objectName == entitle) return part;
                        }
                        return null;
                }
                public bool containsPartEntitle (string entitle) {
                        foreach (Part part in _listParts) {
                                if (part.objectName == entitle) return true;
                        }
                        return false;
                }
                public int highlightPartLabelCount () {
                        int found = 0;
                        foreach (Part part in _listParts) {
                                if (part.isLabelHighlight) found++;
                        }
                        return found;
                }
                public void hightlightPartLabel (HighlightMode mode) {
                        hightlightPartLabel(mode, string.Empty);
                }
                /// <summary>
                /// A part matches when either its label or its objectName equals label, and flags
                /// are written only when they change. With OnlyOne, matching parts that are already
                /// highlighted stay set and non-matching ones are cleared. After that call exactly
                /// the matching parts are highlighted, while One leaves other parts as they were.
                /// </summary>
                public void hightlightPartLabel (HighlightMode mode, string label) {
                        foreach (Part part in _listParts) {
                                switch (mode) {
                                case HighlightMode.None:
                                        if (part.isLabelHighlight) part.isLabelHighlight = false;
                                        break;
                                case HighlightMode.One:
                                        if (part.label == label || part.objectName == label) {
                                                if (!part.isLabelHighlight) part.isLabelHighlight = true;
                                        }
                                        break;
                                case HighlightMode.OnlyOne:
                                        if ((part.label == label || part.objectName == label) && !part.isLabelHighlight) {
                                                part.isLabelHighlight = true;
                                        }
                                        else if (part.label != label && part.objectName != label && part.isLabelHighlight) {
                                                part.isLabelHighlight = false;
                                        }
                                        break;
                                case HighlightMode.All:
                                        if (!part.isLabelHighlight) part.isLabelHighlight = true;
                                        break;
                                }
                        }
                }
                /// <summary>
                /// Same modes as hightlightPartLabel, but a part matches only by objectName.
                /// </summary>
                public void hightlightPartLabelFromEntitle (HighlightMode mode, string entitle) {
                        foreach (Part part in _listParts) {
                                switch (mode) {
                                case HighlightMode.None:
                                        if (part.isLabelHighlight) part.isLabelHighlight = false;
                                        break;
                                case HighlightMode.One:
                                        if (part.objectName == entitle && !part.isLabelHighlight) {
                                                part.isLabelHighlight = true;
                                        }
                                        break;
                                case HighlightMode.OnlyOne:
                                        if (part.objectName == entitle && !part.isLabelHighlight) {
                                                part.isLabelHighlight = true;
                                        }
                                        else if (part.objectName != entitle && part.isLabelHighlight) {
                                                part.isLabelHighlight = false;
                                        }
                                        break;
                                case HighlightMode.All:
                                        if (!part.isLabelHighlight) part.isLabelHighlight = true;
                                        break;
                                }
                        }
                }
                public int highlightPartObjectCount () {
                        int found = 0;
                        foreach (Part part in _listParts) {
                                if (part.isObjectHighlight) found++;
                        }
                        return found;
                }
                /// <summary>
                /// Sets the flag on root, then adds a new HighlightableObject to each sub-part in
                /// root.parts that has a game object and turns it on in a fixed colour; root's own
                /// object is not touched. The public overload checks isObjectHighlight first, so
                /// components are not stacked by repeated calls.
                /// </summary>
                private void highlightPartObject (Part root) {
                        root.isObjectHighlight = true;
                        HighlightableObject HOScript;
                        foreach (Part part in root.parts) {
                                if (part.gameObject) {
                                        if ((HOScript = part.gameObject.AddComponent<HighlightableObject>()) != null) {
                                                HOScript.ConstantOn(new Color(1f,0.25f,0.00f));
                                        }
                                }
                        }
                }
                /// <summary>
                /// Clears the flag and calls Die on the HighlightableObject found on each
                /// sub-part's object; sub-parts without one are skipped.
                /// </summary>
                private void unhighlightPartObject (Part root) {
                        root.isObjectHighlight = false;
                        HighlightableObject HOScript;
                        foreach (Part part in root.parts) {
                                if (part.gameObject) {
                                        if ((HOScript = part.gameObject.GetComponent<HighlightableObject>()) != null) HOScript.Die();
                                }
                        }
                }
                public void highlightPartObject (HighlightMode mode) {
                        highlightPartObject(mode, string.Empty);
                }
                /// <summary>
                /// Uses the same modes as the label methods, matching by label or objectName. It
                /// goes through highlightPartObject and unhighlightPartObject, so the scene objects
                /// change too.
                /// </summary>
                public void highlightPartObject (HighlightMode mode, string label) {
                        foreach (Part part in _listParts) {
                                switch (mode) {
                                case HighlightMode.None:
                                        if (part.isObjectHighlight) unhighlightPartObject(part);
                                        break;
                                case HighlightMode.One:
                                        if ((part.label == label || part.objectName == label) && !part.isObjectHighlight) {
                                                highlightPartObject(part);
                                        }
                                        break;
                                case HighlightMode.OnlyOne:
                                        if ((part.label == label || part.objectName == label) && !part.isObjectHighlight) {
                                                highlightPartObject(part);
                                        }
                                        else if (part.label != label && part.objectName != label && part.isObjectHighlight) {
                                                unhighlightPartObject(part);
                                        }
                                        break;
                                case HighlightMode.All:
                                        if (!part.isObjectHighlight) highlightPartObject(part);
                                        break;
                                }
                        }
                }
        }
}
