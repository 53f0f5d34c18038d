/*
 * Wraps a loaded global M3DP document together with navigation state: the current, last and header
 * frame ids, plus an optional history capped at ten entries. init loads the XML text asset from
 * Resources and places the current frame on the main cover. The lookup and navigation methods
 * expect init to have succeeded. Ids are looked up first among regular frames and then among cover
 * frames. goNextFrame records where it came from, and goBackFrame takes the latest history entry
 * back off.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public partial class MyModel {
	public class M3DP {

		// ---
		// Member Data
		// ---
		public static string historyKey = "history";

		/// <summary>
		/// Set by goBackFrame; only the goingBack setter clears it.
		/// </summary>
		private bool _goingBack;
		private global::M3DP _m3dp;
		private int _lastFrameId;
		private int _currentHeaderFrameId;
		private int _currentFrameId;
		private bool _useHistory;
		private List<int> _frameHistory;
		
		// ---
		// Constructors
		// ---
		public M3DP () {
			this._m3dp = null;
			this._goingBack = false;
			this._useHistory = false;
			this._frameHistory = new List<int>();
		}

		// ---
		// Public methods
		// ---
		public bool init(string xmlPath) {

			// init history
			this._frameHistory.Clear();

			// -1 means no frame, and the getters below return null for a negative id.
			this._currentFrameId = -1;
			this._currentHeaderFrameId = -1;
			this._lastFrameId = -1;

			Debug.Log("Loading m3dp from '" + xmlPath + "'");

			TextAsset txt;
			// Loads the text asset by Resources path; Unity's object test treats a missing asset
			// as false.
			if((txt = (TextAsset)Resources.Load(xmlPath))) {
				if((this._m3dp = global::M3DP.loadFromText(txt.text)) != null) {
					// The document's own config decides whether history is kept, replacing any
					// earlier value.
					this._useHistory = this._m3dp.config.useHistory;
					// Succeeds only when the document has at least one cover; otherwise _m3dp
					// stays set but false is returned.
					if(this._m3dp.coverFrames.Count > 0) {
						global::M3DP.Frame frame = this._m3dp.getMainCover();
						this._currentFrameId = frame.id;
						return true;
					}
				}
			}

			// Only a missing asset is logged; a parse failure or a document without covers returns
			// false without a message.
			if(txt == null)
				Debug.Log("Failed to load TextAsset");

			return false;
		}

		/// <summary>
		/// Returns the first frame with that page id, searching regular frames before covers, or
		/// -1.
		/// </summary>
		public int findFrameIdByPageId(int page_id) {
			foreach(global::M3DP.Frame frame in this._m3dp.frames) {
				if(frame.pageId == page_id)
					return frame.id;
			}
			foreach(global::M3DP.Frame frame in this._m3dp.coverFrames) {
				if(frame.pageId == page_id)
					return frame.id;
			}
			return -1;
		}

		public int findFrameIdBySectionId(string chapter_id, string section_id) {
			int chap;
			global::M3DP.Frame frame;
			string secName;

			// Cuts the section id at its first comma or space, but only when that character is
			// past index 0. Example: "2.3, intro" becomes "2.3".
			char[] stopChars = {',',' '};
			if(section_id.IndexOfAny(stopChars) > 0) {
				secName = section_id.Substring(0, section_id.IndexOfAny(stopChars));
			} else {
				secName = section_id;
			}

			foreach(global::M3DP.Frame frame_cover in this._m3dp.coverFrames) {
				// A non-numeric chapter id becomes 0, so it matches covers of chapter 0.
				if(!int.TryParse(chapter_id, out chap)) {
					chap = 0;
				}
				if(frame_cover.chapterId == chap) {
					if(frame_cover.connections.Count > 0) {
						frame = this._m3dp.getFrame(frame_cover.getConnection(0).frame_id);
					} else {
						frame = null;
					}

					// Walks the chain from the cover by always following the first connection, and
					// stops when a frame has no connections or getFrame returns null.
					while(frame != null) {
						foreach(global::M3DP.Frame.TextReference tref in frame.textReferences) {
							// Requires an exact match of the whole section id.
							if(secName.Length == tref.sectionId.Length && secName.CompareTo(tref.sectionId) == 0) {
								return frame.id;
							}
						}

						if(frame.connections.Count > 0) {
							frame = this._m3dp.getFrame(frame.getConnection(0).frame_id);
						} else {
							frame = null;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the first connected frame of the first matching cover; covers without
		/// connections are skipped.
		/// </summary>
		public int findFrameIdByChapter(string chapter) {
			int chap;
			foreach(global::M3DP.Frame frame_cover in this._m3dp.coverFrames) {
				if(!int.TryParse(chapter, out chap)) {
					chap = 0;
				}
				if(frame_cover.chapterId == chap) {
					if(frame_cover.connections.Count > 0) {
						return frame_cover.getConnection(0).frame_id;
					}
				}
			}

			return -1;
		}

		public global::M3DP.Frame getCurrentFrame() {
			global::M3DP.Frame currentFrame;
			if(this._m3dp == null || this._currentFrameId < 0)
				return null;

			// The current id may name a cover, so covers are checked when no regular frame
			// matches.
			if((currentFrame = this._m3dp.getFrame(this._currentFrameId)) == null)
				currentFrame = this._m3dp.getCover(this._currentFrameId);

			return currentFrame;
		}

		/// <summary>
		/// Falls back to the parent cover itself when its first connection is null.
		/// </summary>
		public global::M3DP.Frame getCurrentCoverFirstFrame() {
			global::M3DP.Frame firstFrame = null;
			if(this.getCurrentFrame() != null) {
				firstFrame = this._m3dp.getParentCover(this.getCurrentFrame());
				if(firstFrame.getConnection(0) != null) {
					firstFrame = this._m3dp.getFrame(firstFrame.getConnection(0).frame_id);
				}
			}
			return firstFrame;
		}

		public global::M3DP.Frame getPreviousFrame() {
			global::M3DP.Frame lastFrame;

			if(this._lastFrameId < 0) {
				return null;
			}


			if((lastFrame = this._m3dp.getFrame(this._lastFrameId)) == null)
				lastFrame = this._m3dp.getCover(this._lastFrameId);
			return lastFrame;
		}

		/// <summary>
		/// Returns the item just before the current frame in its cover's section list. That is null
		/// when the current frame comes first, and the last item when the current frame is not in
		/// the list.
		/// </summary>
		public global::M3DP.Frame getConnectionPreviousFrame() {
			global::M3DP.Frame previousFrame = null;
			global::M3DP.Frame currentFrame = this.getCurrentFrame();
			global::M3DP.Frame parentCover = this._m3dp.getParentCover(currentFrame);
			foreach(global::M3DP.Frame frame in this._m3dp.getSectionItems(parentCover)) {
				if(frame.id == currentFrame.id) {
					break;
				}
				previousFrame = frame;
			}
			return previousFrame;
		}

		/// <summary>
		/// Returns the item after the current frame, or null when it is last or absent.
		/// </summary>
		public global::M3DP.Frame getConnectionNextFrame() {
			bool found = false;
			global::M3DP.Frame currentFrame = this.getCurrentFrame();
			global::M3DP.Frame parentCover = this._m3dp.getParentCover(currentFrame);
			foreach(global::M3DP.Frame frame in this._m3dp.getSectionItems(parentCover)) {
				if(found) {
					return frame;
				}
				if(frame.id == currentFrame.id) {
					found = true;
				}
			}
			return null;
		}

		public global::M3DP.Frame getCurrentHeaderFrame() {
			if(this._currentHeaderFrameId < 0)
				return null;

			return this._m3dp.getFrame(this._currentHeaderFrameId);
		}

		/// <summary>
		/// Pairs each connection of the current frame with the frame it targets, keeping the
		/// connection order; a current frame must exist.
		/// </summary>
		public List<KeyValuePair<global::M3DP.Connection,global::M3DP.Frame>> getListConnectedFrames() {
			global::M3DP.Frame frame = this.getCurrentFrame();
			List<KeyValuePair<global::M3DP.Connection,global::M3DP.Frame>> res = new List<KeyValuePair<global::M3DP.Connection, global::M3DP.Frame>>();

			foreach(global::M3DP.Connection conn in frame.connections) {
				res.Add(new KeyValuePair<global::M3DP.Connection,global::M3DP.Frame>(conn, this._m3dp.getFrame(conn.frame_id)));
			}

			return res;
		}

		/// <summary>
		/// Moves to frameId. It does nothing, apart from a warning, when the current id matches no
		/// frame or cover. Leaving a Header frame stores it as the header. The current id becomes
		/// the last id and, when history is on, is appended; at ten entries the oldest is dropped
		/// first.
		/// </summary>
		public void goNextFrame(int frameId) {
			global::M3DP.Frame oldFrame;
			if((oldFrame = this._m3dp.getFrame(this._currentFrameId)) == null)
				oldFrame = this._m3dp.getCover(this._currentFrameId);

			if(oldFrame == null) {
				Debug.LogWarning("not in history");
				return;
			}

			if(oldFrame.type == global::M3DP.Frame.Type.Header) {
				this._currentHeaderFrameId = this._currentFrameId;
			}

			global::M3DP.Frame newFrame;
			if((newFrame = this._m3dp.getFrame(frameId)) == null) {
				newFrame = this._m3dp.getCover(frameId);
			}

			this._lastFrameId = this._currentFrameId;

			if(this._useHistory) {
				if(this._frameHistory.Count >= 10) {
					this._frameHistory.RemoveAt(0);
				}
				this._frameHistory.Add(this._currentFrameId);
			}

			// A Return frame is never made current; its first connection's target is used instead.
			// An unknown frameId is still stored as it is.
			if(newFrame != null && newFrame.type ==  global::M3DP.Frame.Type.Return) {
				this._currentFrameId = newFrame.connections[0].frame_id;
			} else {
				this._currentFrameId = frameId;
			}
		}

		/// <summary>
		/// Takes the newest history id back as current, and sets last to the entry below it, or -1.
		/// Example: history [5, 8] gives current 8, history [5], last 5. With an empty history only
		/// _goingBack changes.
		/// </summary>
		public void goBackFrame() {
			this._goingBack = true;

			int pos = this._frameHistory.Count - 1;

			if(pos >= 0 && pos < this._frameHistory.Count) {
				this._currentFrameId = this._frameHistory[pos];
				this._frameHistory.RemoveAt(pos);

				pos--;
                if (pos >= 0) {
					this._lastFrameId = this._frameHistory[pos];
				} else {
					this._lastFrameId = -1;
				}

			} else {
				return;
			}
		}

		// ---
		// Acessors
		// ---
		public global::M3DP m3dp {
			get { return this._m3dp; }
			set { this._m3dp = value; }
		}

		public bool useHistory {
			get { return this._useHistory; }
			set { this._useHistory = value; }
		}

		public bool goingBack {
			get { return this._goingBack; }
			set { this._goingBack = value; }
		}

		public List<int> frameHistory {
			get { return this._frameHistory; }
			set { this._frameHistory = value; }
		}
	}
}
