/*
 * Runs a full-text search over a loaded manual as coroutines, so the caller can spread the scan
 * over several frames. Init must run first: it flattens the manual into a reading order (_frames)
 * with a chapter for each entry, and both findbyKeyword and findSuggests walk that list, yielding
 * every FramesPerYield frames. Each kind of search bumps its own counter and quits at a yield once
 * a newer call has bumped it again, so only the latest run of each keeps going. Results are
 * appended in reading order, which is stored as their order, and are sorted once the scan ends.
 */
using System.Collections;
using System.Collections.Generic;

public class SearchEngine
{
	public enum FilterType
	{
		None,
		Image,
		Text
	}

	public enum SortType
	{
		Relevance,
		Section
	}

	public enum State
	{
		Idle,
		Searching,
		SearchFinished
	}

	public class Result
	{
		public int frameId;
		public int chapterId;
		public FilterType filterType;
		public string text;		// excerpt, or the image's name
		public string section;
		public int relevance;	// how many keywords match
		public int order;		// position in the manual
	}

	private const int FramesPerYield = 20;
	private const int MaxSuggests = 8;

	private MyController _controller;
	private MyModel.M3DP _m3dp;
	private List<M3DP.Frame> _frames;		// reading order: each cover, then its pages
	private List<int> _chapters;			// chapter of each frame of _frames
	private int _searchId;
	private int _suggestId;
	private SortType _sortedBy;

	public SearchEngine(MyController controller, MyModel.M3DP m3dp)
	{
		_controller = controller;
		_m3dp = m3dp;
		_frames = new List<M3DP.Frame>();
		_chapters = new List<int>();
		SearchKeywords = new List<string>();
		SearchResults = new List<Result>();
		SuggestResults = new List<string>();
		Suggest = string.Empty;
	}

	public List<string> SearchKeywords { get; private set; }
	public List<Result> SearchResults { get; private set; }
	public List<string> SuggestResults { get; private set; }
	public string Suggest { get; private set; }
	public FilterType filter { get; set; }
	public SortType sorting { get; set; }
	public State state { get; private set; }
	public bool displayTools { get; set; }

	// lists the manual's frames in reading order, once the manual is loaded
	public void Init()
	{
		_frames.Clear();
		_chapters.Clear();
		// With no manual loaded, both lists stay empty and every search finds nothing.
		if (_m3dp.m3dp == null)
			return;

		// Each cover's chain is followed through connection 0, and every frame on it takes the
		// cover's chapter. The walk stops at a frame already listed, so a loop ends the chain, and
		// a page shared by two covers keeps the first cover's chapter.
		foreach (M3DP.Frame cover in _m3dp.m3dp.coverFrames)
		{
			M3DP.Frame frame = cover;
			while (frame != null && !_frames.Contains(frame))
			{
				_frames.Add(frame);
				_chapters.Add(cover.chapterId);
				frame = frame.getConnection(0) != null ? _m3dp.m3dp.getFrame(frame.getConnection(0).frame_id) : null;
			}
		}
		// Frames that no chain reaches are added last, with their own chapterId.
		foreach (M3DP.Frame frame in _m3dp.m3dp.frames)
		{
			if (!_frames.Contains(frame))
			{
				_frames.Add(frame);
				_chapters.Add(frame.chapterId);
			}
		}
	}

	/// <summary>
	/// Lowercases the text, splits it at spaces, punctuation and brackets, and keeps each distinct
	/// piece of two or more characters in first-seen order. For example, "The relay, Relay (a)!"
	/// gives [the, relay].
	/// </summary>
	public static List<string> textFieldToKeywords(string text)
	{
		List<string> keywords = new List<string>();
		char[] delimiters = {' ', '.', ',', ':', ';', '\'', '"', '\n', '\r', '\t', '(', '[', ')', ']', '?', '!'};
		foreach (string word in text.ToLower().Split(delimiters))
		{
			if (word.Length > 1 && !keywords.Contains(word))
				keywords.Add(word);
		}
		return keywords;
	}

	public IEnumerator findbyKeyword(List<string> keywords)
	{
		// Starting a search makes any earlier one stop at its next yield. SearchResults is
		// replaced by a new list rather than cleared.
		int id = ++_searchId;
		state = State.Searching;
		SearchKeywords = keywords;
		SearchResults = new List<Result>();
		string lang = language;

		for (int i = 0; i < _frames.Count; i++)
		{
			M3DP.Frame frame = _frames[i];
			string excerpt = null;
			int relevance = 0;
			// Each keyword counts at most once per frame: the first text in the search language
			// that matches it adds one and ends the inner loop. The excerpt comes from the first
			// keyword that matched, so with [relay, coil] and only coil present, coil's extract is
			// used.
			foreach (string keyword in keywords)
			{
				string extract = null;
				foreach (M3DP.Frame.DataText text in frame.dataTexts)
				{
					if (text.lang == lang && text.MatchSubstring(keyword, ref extract))
					{
						if (excerpt == null)
							excerpt = extract;
						relevance++;
						break;
					}
				}
			}
			if (relevance > 0)
				addResult(frame, i, FilterType.Text, excerpt, relevance);

			// Each image is scored on its own by the keywords found in its lowercased designation
			// or public name. Its result shows the public name, or the designation when the public
			// name is empty.
			foreach (M3DP.Frame.Content content in frame.getContentList(M3DP.Frame.Content.Type.Image, lang))
			{
				relevance = 0;
				foreach (string keyword in keywords)
				{
					if (content.designation.ToLower().Contains(keyword) || content.publicName.ToLower().Contains(keyword))
						relevance++;
				}
				if (relevance > 0)
					addResult(frame, i, FilterType.Image, content.publicName != string.Empty ? content.publicName : content.designation, relevance);
			}

			// With FramesPerYield at 20, this yields after frames 19, 39, 59 and so on. The id
			// check then drops a search that a newer one has overtaken, leaving state as the newer
			// search set it.
			if (i % FramesPerYield == FramesPerYield - 1)
			{
				yield return null;
				if (id != _searchId)
					yield break;
			}
		}

		sort(sorting);
		state = State.SearchFinished;
	}

	public IEnumerator sortResults(SortType type)
	{
		// Re-sorts only a finished search, and only when the order differs from the one last
		// applied. The sorting property is left unchanged.
		if (state == State.SearchFinished && type != _sortedBy)
			sort(type);
		yield break;
	}

	// suggests the text with its last word completed by the words of the manual
	public IEnumerator findSuggests(string text)
	{
		int id = ++_suggestId;
		Suggest = text;
		// Only the word after the last space is completed. For "relay pro", start is 6 and word is
		// "pro", so an extract of "protection" gives "relay protection".
		int start = text.LastIndexOf(' ') + 1;
		string word = text.Substring(start).ToLower();
		// A last word shorter than two characters, including the empty word after a trailing
		// space, adds nothing. SuggestResults is not cleared here.
		if (word.Length < 2)
			yield break;

		string lang = language;
		for (int i = 0; i < _frames.Count && SuggestResults.Count < MaxSuggests; i++)
		{
			foreach (M3DP.Frame.DataText data in _frames[i].dataTexts)
			{
				string extract = null;
				if (data.lang == lang && data.MatchSubword(word, ref extract))
				{
					string suggest = text.Substring(0, start) + extract;
					// An extract equal to the typed word is skipped, as is a duplicate, and the
					// list never grows past MaxSuggests.
					if (extract != word && !SuggestResults.Contains(suggest) && SuggestResults.Count < MaxSuggests)
						SuggestResults.Add(suggest);
				}
			}

			if (i % FramesPerYield == FramesPerYield - 1)
			{
				yield return null;
				if (id != _suggestId)
					yield break;
			}
		}
	}

	/// <summary>
	/// A running findSuggests stops at its next id check, which can come up to FramesPerYield
	/// frames later.
	/// </summary>
	public void stopSuggestionSearch()
	{
		_suggestId++;
	}

	public void clearSuggestion()
	{
		SuggestResults.Clear();
	}

	/// <summary>
	/// Only checks that the id names a frame or a cover of the loaded manual; nothing else changes.
	/// </summary>
	public bool naviguateTo(Result item)
	{
		return item != null && (_m3dp.m3dp.getFrame(item.frameId) != null || _m3dp.m3dp.getCover(item.frameId) != null);
	}

	public string getStateString()
	{
		switch (state)
		{
			case State.Searching:
				return "Searching...";
			case State.SearchFinished:
				// Counts only the results the filter keeps: 2 gives "2 results", 1 gives "1
				// result" and 0 gives "0 result".
				int count = 0;
				foreach (Result result in SearchResults)
				{
					if (filter == FilterType.None || filter == result.filterType)
						count++;
				}
				return count + (count > 1 ? " results" : " result");
			default:
				return string.Empty;
		}
	}

	private string language
	{
		get
		{
			if (_controller != null && _controller.model != null)
				return _controller.model.param.lang;
			return _m3dp.m3dp.defaultLanguage;
		}
	}

	private void addResult(M3DP.Frame frame, int index, FilterType type, string text, int relevance)
	{
		Result result = new Result();
		result.frameId = frame.id;
		result.chapterId = _chapters[index];
		result.filterType = type;
		result.text = text;
		// The section is the page id, unless a text reference has a non-empty section id; in that
		// case the first such id is used.
		result.section = frame.pageId.ToString();
		foreach (M3DP.Frame.TextReference reference in frame.textReferences)
		{
			if (!string.IsNullOrEmpty(reference.sectionId))
			{
				result.section = reference.sectionId;
				break;
			}
		}
		result.relevance = relevance;
		result.order = SearchResults.Count;
		SearchResults.Add(result);
	}

	private void sort(SortType type)
	{
		_sortedBy = type;
		// More matched keywords come first, and reading order breaks ties, so results with equal
		// counts keep a fixed order.
		if (type == SortType.Relevance)
			SearchResults.Sort((a, b) => a.relevance != b.relevance ? b.relevance.CompareTo(a.relevance) : a.order.CompareTo(b.order));
		else
			SearchResults.Sort((a, b) => a.order.CompareTo(b.order));
	}
}
