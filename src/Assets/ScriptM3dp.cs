/*
 * Defines an XML-serialized project document (root element m3dp) made of cover frames, content
 * frames and legends, along with the operations an editor uses to build and query it. Frames are
 * linked into chains through Connection entries that hold target frame ids, and getParentCover and
 * getSectionItems walk those chains by following each frame's first connection. Frames and covers
 * draw their ids from the shared nextFrameId counter, so the ids of both lists come from one
 * sequence. Languages are kept as a space-separated list in the lang field, and addLang and
 * removeLang push each change into frames, covers, legends and top-level legend parts so that
 * per-language entries stay aligned. Documents are written with save and read back with load or
 * loadFromText through XmlSerializer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Root of the serialized document. Public fields without an Xml attribute, such as lang, name,
/// nextFrameId and config, are written as child elements named after the field. Renaming such a
/// field changes the file format, and files written before the rename load that field at its
/// constructor default.
/// </summary>
[XmlRoot("m3dp")]
public class M3DP
{
	/// <summary>
	/// Document kind, stored in the root's type attribute. Enum values are serialized by member
	/// name, so renaming a member breaks loading any file that uses the old name.
	/// </summary>
	public enum Type
	{
		None,
		GameBook,
		MarketUtil,
		LearnBook,
		ZallanexTemplate01
	};

	/// <summary>
	/// Localized title, stored as one entry per language in the title lists of frames, legends and
	/// parts, and matched by exact lang string. The (la, title) constructor leaves align at None.
	/// </summary>
	public class Title
	{
		public enum Align
		{
			None,
			Left,
			Middle,
			Right
		};

		[XmlAttribute("lang")]
		public string lang;
		[XmlAttribute("align")]
		public Align align;
		[XmlText]
		public string text;
		
		public Title()
		{
			lang = string.Empty;
			text = string.Empty;
			align = Align.None;
		}

		public Title(string la, string title)
		{
			this.lang = la;
			this.text = title;
			this.align = Align.None;
		}
	
		public Title(Title title)
		{
			this.lang = title.lang;
			this.text = title.text;
			this.align = title.align;
		}
	};

	/*
	 * Text definition
	 */

	public class Text
	{
		/// <summary>
		/// Pairs a language code with inner text. This same shape holds question, answer and legend
		/// part strings, and each is looked up by exact lang match with the first match winning.
		/// </summary>
		[XmlAttribute("lang")]
		public string lang;
		[XmlText]
		public string text;
		
		public Text()
		{
			lang = string.Empty;
			text = string.Empty;
		}

		public Text(Text txt)
		{
			this.lang = txt.lang;
			this.text = txt.text;
		}
	};
	
	/// <summary>
	/// Per-language image reference whose resource holds a resource name. M3DP.addLang and
	/// setLegendPartTitle create these with an empty resource until one is set.
	/// </summary>
	public class Image
	{
		[XmlAttribute("lang")]
		public string lang;
		[XmlAttribute("resource")]
		public string resource;
		
		public Image()
		{
			lang = string.Empty;
			resource = string.Empty;
		}
		
		public Image(Image image)
		{
			this.lang = image.lang;
			this.resource = image.resource;
		}
	}
	
	public class Connection
	{
		/// <summary>
		/// Renamed in the XML schema because XmlSerializer rejects two types that map to the same
		/// XML type name, and Title also declares an enum called Align. FrameType and ContentType
		/// below are renamed for the same reason.
		/// </summary>
		[XmlType("ConnectionAlign")]
		public enum Align
		{
			Left,
			Middle,
			Right
		};

		/// <summary>
		/// Id of the target frame, not a list position. Frame.getConnection, by contrast, takes an
		/// index into the connections list.
		/// </summary>
		[XmlAttribute("frame_id")]
		public int frame_id;
		[XmlAttribute("align")]
		public Align align;
		
		public Connection()
		{
			frame_id = 0;
			align = Align.Left;
		}

		public Connection(Connection co)
		{
			this.frame_id = co.frame_id;
			this.align = co.align;
		}
	};

	/// <summary>
	/// One node of the document. Besides its own id it records pageId and chapterId, an ordered
	/// outgoing connections list, per-language titles, typed contents, data texts and images that
	/// share one position sequence, and questions.
	/// </summary>
	public class Frame
	{
		[XmlType("FrameType")]
		public enum Type
		{
			None,
			MainCover,
			CoverItem,
			Header,
			Normal,
			Unassigned,		// valeure a utiliser si le type n'a pas d'importance
			/// <summary>
			/// Ref frames point at another frame through their name. setRef writes the name as ref-
			/// followed by the target id, and getFrameRef parses it back.
			/// </summary>
			Ref,
			Return,
			Linked
		};

		public enum ImageRendererType
		{
			Default,
			DragableAndLightbox
		};
		
		[XmlAttribute("id")]
		public int id;
		[XmlAttribute("pageId")]
		public int pageId;
		[XmlAttribute("chapterId")]
		public int chapterId;
		[XmlAttribute("type")]
		public Type type;

		/// <summary>
		/// A single content item of a frame. index groups items that belong together:
		/// getContentAddon looks for the addon item that shares an index and language with a main
		/// item, and the ordered list getters use index as the slot number.
		/// </summary>
		public class Content
		{
			[XmlType("ContentType")]
			public enum Type
			{
				None,
				Rotate,
				Legend,
				Image,
				Video,
				Environnement,
				Background
			};

			/// <summary>
			/// Content subtypes definition
			/// </summary>
			[XmlAttribute("id")]
			public int index;
			[XmlAttribute("type")]
			public Type type;
			[XmlAttribute("lang")]
			public string lang;
			[XmlAttribute("addon")]
			public bool addon;
			[XmlAttribute("resource")]
			public string resource;
			// related infos on server
			[XmlAttribute("designation")]
			public string designation;
			[XmlAttribute("publicName")]
			public string publicName;
			
			public Content()
			{
				index = 0;
				type = Type.None;
				lang = string.Empty;
				addon = false;
				resource = string.Empty;
				designation = string.Empty;
				publicName = string.Empty;
			}

			public Content(Type t)
			{
				index = 0;
				type = t;
				lang = string.Empty;
				addon = false;
				resource = string.Empty;
				designation = string.Empty;
				publicName = string.Empty;
			}
			
			public Content(Type t, string l)
			{
				index = 0;
				type = t;
				lang = l;
				addon = false;
				resource = string.Empty;
				designation = string.Empty;
				publicName = string.Empty;
			}
			
			public Content(Content content)
			{
				this.index = content.index;
				this.type = content.type;
				this.lang = content.lang;
				this.addon = content.addon;
				this.resource = content.resource;
				this.designation = content.designation;
				this.publicName = content.publicName;
			}
		};
		
		/// <summary>
		/// Pointer from a frame to a text location, with nested references forming a tree. The
		/// (frame, reference) constructor takes chapterId from the given frame and every other
		/// value from reference, and its nested list is a new List holding the same TextReference
		/// objects.
		/// </summary>
		public class TextReference
		{
			[XmlAttribute("frameId")]
			public int frameId { get; set; }
			[XmlAttribute("chapterId")]
			public int chapterId { get; set; }
			[XmlAttribute("sectionId")]
			public string sectionId { get; set; }
			[XmlAttribute("framePageId")]
			public int framePageId { get; set; }
			[XmlAttribute("publicName")]
			public string publicName { get; set; }
			[XmlArray("textReferences"), XmlArrayItem("textReference")]
			public List<TextReference> references { get; set; }

			public TextReference()
			{
				this.frameId = 0;
				this.chapterId = 0;
				this.sectionId = string.Empty;
				this.framePageId = 0;
				this.publicName = string.Empty;
				this.references = new List<TextReference>();
			}

			public TextReference(Frame frame)
			{
				this.frameId = frame.id;
				this.chapterId = frame.chapterId;
				this.sectionId = string.Empty;
				this.framePageId = frame.pageId;
				this.publicName = string.Empty;
				this.references = new List<TextReference>();
			}
			
			public TextReference(Frame frame, TextReference reference)
			{
				this.frameId = reference.frameId;
				this.chapterId = frame.chapterId;
				this.sectionId = reference.sectionId;
				this.framePageId = reference.framePageId;
				this.publicName = reference.publicName;
				this.references = new List<TextReference>(reference.references);
			}
		};
		
		/// <summary>
		/// Index entry describing one content of a frame. generateContentIndex builds these from
		/// the contents that carry a publicName.
		/// </summary>
		public class ContentReference
		{
			[XmlAttribute("frameId")]
			public int frameId { get; set; }
			[XmlAttribute("framePageId")]
			public int framePageId { get; set; }
			[XmlAttribute("contentId")]
			public int contentId { get; set; }
			[XmlAttribute("contentType")]
			public Content.Type contentType { get; set; }
			[XmlAttribute("designation")]
			public string designation { get; set; }
			[XmlAttribute("publicName")]
			public string publicName { get; set; }

			public ContentReference()
			{
				this.frameId = 0;
				this.framePageId = 0;
				this.contentId = 0;
				this.contentType = Content.Type.None;
				this.designation = string.Empty;
				this.publicName = string.Empty;

			}

			public ContentReference(Frame frame, Content content)
			{
				this.frameId = frame.id;
				this.framePageId = frame.pageId;
				this.contentId = content.index;
				this.contentType = content.type;
				this.designation = content.designation;
				this.publicName = content.publicName;
			}
			
			public ContentReference(ContentReference reference)
			{
				this.frameId = reference.frameId;
				this.framePageId = reference.framePageId;
				this.contentId = reference.contentId;
				this.contentType = reference.contentType;
				this.designation = reference.designation;
				this.publicName = reference.publicName;
			}
		};

		[XmlAttribute("contentType")]
		public Content.Type contentType;
		[XmlAttribute("imageRendererType")]
		public ImageRendererType imgRendererType;
		[XmlArray("contents"), XmlArrayItem("content")]
		public List<Content> contents;
		[XmlAttribute("signed")]
		public bool signed;
		
		[XmlArray("textReferences"), XmlArrayItem("textReferences")]
		public List<TextReference> textReferences;
		[XmlArray("contentReferences"), XmlArrayItem("contentReference")]
		public List<ContentReference> contentReferences;
		
		/// <summary>
		/// Has no Xml attribute, so it is serialized as an element. For Ref frames it carries the
		/// ref- encoding of the target id that isRefOf and M3DP.getFrameRef depend on, and
		/// orderFramesByName sorts on it.
		/// </summary>
		public string name;
		
		[XmlArray("titles"), XmlArrayItem("title")]
		public List<Title> title;
		
		/* Question & Test System */
		/// <summary>
		/// Class defining a reference associated to a question
		/// </summary>
		// works like a content reference, but specify the context from where the question is asked
		public class Question
		{
			/// <summary>
			/// Id of the frame whose content asks this question. The question text itself is kept
			/// per language in the question list, in the same way as titles.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute("frame_id")]
			public int content_frame_id; // l'ID de la frame dont le contenu utilise la question
			public List<Text> question;
			[System.Xml.Serialization.XmlArray("answers"), System.Xml.Serialization.XmlArrayItem("answer")]
			public List<Answer> answers;

			/// <summary>
			/// content_frame_id -1 marks a question that is not yet tied to any frame's content.
			/// </summary>
			public Question()
			{
				this.answerAutoIncrementId = 1;
				this.content_frame_id = -1;
				this.question = new List<Text>();
				this.answers = new List<Answer>();
			}

			/// <summary>
			/// The new lists hold the same Text and Answer objects as reference, so editing an
			/// answer through either question changes it in both.
			/// </summary>
			public Question(Question reference)
			{
				this.answerAutoIncrementId = reference.answerAutoIncrementId;
				this.content_frame_id = reference.content_frame_id;
				this.question = new List<Text>(reference.question);
				this.answers = new List<Answer>(reference.answers);
			}
			
			/// <summary>
			/// Returns the text of the first entry whose lang matches exactly, or null when that
			/// language has no entry.
			/// </summary>
			public string getQuestion(string lang)
			{
				foreach(Text text in this.question)
				{
					if(text.lang == lang)
						return text.text;
				}
				
				return null;
			}
			
			public Text getQuestionObject(string lang)
			{
				foreach(Text text in this.question)
				{
					if(text.lang == lang)
						return text;
				}
				
				return null;
			}

			/// <summary>
			/// Returns the answer a a given position
			/// Careful as remove answer will change the order of answers
			/// </summary>
			public string getAnswerByPosition(int position, string lang)
			{
				// Positions shift when earlier answers are removed. Example: with answers of ids
				// 1, 2 and 3 and id 2 removed, position 1 now returns the answer with id 3.
				if(position < 0 || position >= this.answers.Count) // position index start at 0
					return null;

                return this.answers[position].getAnswer(lang);
			}

            /// <summary>
            /// Returns a specific answer, which is always at the same position in answers, 
            //  even if some other answer are deleted
            /// </summary>
            public string getAnswerById(int id, string lang)
            {
                // Linear search on the stable id, so the result does not shift when earlier
                // answers are removed. Returns null when no answer has that id or when it has no
                // text in lang.
                foreach (Answer answer in this.answers)
                {
                    if (answer.id == id)
                        return answer.getAnswer(lang);
                }

                return null;
            }
			
			public Text getAnswerTextObjectByPosition(int position, string lang)
			{
				if(position < 0 || position >= this.answers.Count) // position index start at 0
					return null;
				
				return this.answers[position].getAnswerObject(lang);
			}

			/// <summary>
			/// Returns the Answer object itself, so callers can edit its texts, action or
			/// good_choice; returns null when no answer carries id.
			/// </summary>
			public Answer getAnswerObjectById(int id, string lang)
			{
				foreach(Answer answer in this.answers)
				{
					if(answer.id == id)
						return answer;
				}
				
				return null;
			}
			
			/*
			 * Question related functions
			 */
			public Answer createAnswer()
			{
				// Post-increment: the answer gets the current counter value and the counter moves
				// on, so three calls on a fresh question yield ids 1, 2 and 3.
				Answer answer = new Answer(answerAutoIncrementId++);
				this.answers.Add(answer);
				return answer;
			}
			
			public Answer createAnswer(string[] langs)
			{
				Answer answer = new Answer(answerAutoIncrementId++);
				// Creates one empty text per given language so the answer can be edited in each of
				// those languages straight away.
				foreach(string lang in langs)
				{
					answer.addText(string.Empty, lang);
				}
				this.answers.Add(answer);
				return answer;
			}

			public Answer createActionAnswer(string[] langs, int action_id)
			{
				// Answers made by createAnswer keep action_id at -1; this overload stores the
				// given action id on top.
				Answer answer = createAnswer(langs);
				answer.action_id = action_id;
				return answer;
			}
			
			public void removeAnswer(Answer answer)
			{
				// Removal is by reference equality because Answer does not override Equals.
				// Remaining answers keep their ids, so their positions shift but their ids do not.
				if(this.answers.Contains(answer))
				{
					this.answers.Remove(answer);
				}
			}
			
			/// <summary>
			/// Appends without checking for an existing entry in lang. The getters return only the
			/// first match, so a second entry for the same language is never returned by them.
			/// </summary>
			public void addText(string text, string lang)
			{
				Text t = new Text();
				t.text = text;
				t.lang = lang;
				
				this.question.Add(t);
			}

			public void removeText(Text text)
			{
				if(this.question.Contains(text))
				{
                    this.question.Remove(text);
				}
			}
			
			/// <summary>
			/// Next id handed out by createAnswer. It is public and unattributed, so it is saved as
			/// an element and restored on load, and new answers continue after the highest id
			/// handed out before.
			/// </summary>
			public int answerAutoIncrementId;
			
			/// <summary>
			/// Class defining a possible answer
			/// </summary>
			public class Answer
			{
				/// <summary>
				/// id stays fixed once Question.createAnswer assigns it. good_choice marks a
				/// correct answer.
				/// </summary>
				[XmlAttribute("id")]
				public int id;
                [XmlAttribute("action_id")]
                public int action_id;
				[XmlArray("texts"), XmlArrayItem("text")]
				public List<Text> texts;
				[XmlAttribute("good_choice")]
				public bool good_choice;
				
				/// <summary>
				/// Parameterless constructor used by XmlSerializer, which then overwrites id and
				/// the other values from the file.
				/// </summary>
				public Answer()
				{
					this.id = 0;
                    this.action_id = -1;
					this.texts = new List<Text>();
					this.good_choice = false;
				}

				public Answer(int id)
				{
					this.id = id;
					this.action_id = -1;
					this.texts = new List<Text>();
					this.good_choice = false;
				}
				
				public Answer(Answer reference)
				{
					this.id = reference.id;
					this.action_id = reference.action_id;
					this.texts = new List<Text>(reference.texts);
					this.good_choice = reference.good_choice;
				}
				
				public string getAnswer(string lang)
				{
					foreach(Text text in this.texts)
					{
						if(text.lang == lang)
							return text.text;
					}
					
					return null;
				}
				
				public Text getAnswerObject(string lang)
				{
					foreach(Text text in this.texts)
					{
						if(text.lang == lang)
							return text;
					}
					
					return null;
				}
				
				public void addText(string text, string lang)
				{
					Text t = new Text();
					t.text = text;
					t.lang = lang;
					
                    this.texts.Add(t);
				}
				
				public void removeText(Text text)
				{
					if(this.texts.Contains(text))
					{
                        this.texts.Remove(text);
					}
				}
			};
		};
		
		[XmlArray("questions"), XmlArrayItem("question")]
		public List<Question> questions;
		
		/*
		 * Data system
		 */
		public class DataText
		{
			/// <summary>
			/// Text block of a frame in one language. position places it in an ordering shared with
			/// the frame's DataImage entries, so texts and images interleave on one scale.
			/// </summary>
			[XmlAttribute("lang")]
			public string lang;
			[XmlAttribute("addon")]
			public bool addon;
			[XmlAttribute("resource")]
			public string resource;
			[XmlAttribute("position")]
			public int position;
			[XmlText]
			public string text;
			
			public DataText()
			{
				lang = string.Empty;
				addon = false;
				resource = string.Empty;
				position = 0;
				text = string.Empty;
			}

			public DataText(DataText txt)
			{
				this.lang = txt.lang;
				this.addon = txt.addon;
				this.resource = txt.resource;
				this.position = txt.position;
				this.text = txt.text;
			}

			/// <summary>
			/// Returns the text trimed of any HTML code
			/// </summary>
			/// <returns>
			/// The string, without HTML code.
			/// </returns>
			public string TrimHTML()
			{
				// Drops every character from a '<' up to and including the next '>' and keeps the
				// rest. Example: for "a<b>c", 'a' is kept, the inner loop skips to '>', and the
				// for loop's increment steps past it, giving "ac". An unclosed '<' drops
				// everything after it.
				string outstr = string.Empty;
				for(int i=0; i< text.Length; i++)
				{
					if(text[i] == '<')
					{
						// on veut le caractère suivant
						i++;
						// saut jusqu'à ">"
						while(i < text.Length && text[i] != '>')
						{
							i++;
						}
					}
					else
					{
						outstr += text[i];
					}
				}
				return outstr;
			}

			/// <summary>
			/// Only the frame text is lowercased and toMatch is used as given, so callers pass
			/// toMatch in lowercase for a case-insensitive search.
			/// </summary>
			public bool MatchSubstring(string toMatch, ref string extract)
			{
				string cleanStr = TrimHTML();
				string lowerStr = cleanStr.ToLower();
				int matchPos = lowerStr.IndexOf(toMatch);
				if(matchPos >= 0)
				{
					// Takes a window of up to 80 characters starting 40 before the hit. Example:
					// on a 90-character text, a hit at 10 gives start 0 and length 80; a hit at 70
					// gives start 30, and since 30 + 80 exceeds 90 the length becomes 60.
					int startPos = Mathf.Max(matchPos - 40,0);
					int length = 80;
					if(startPos+80 > cleanStr.Length)
					{
						length = cleanStr.Length - startPos;
					}
					extract = cleanStr.Substring(startPos,length);

					// Collapses runs of newlines into single ones first, so each line break,
					// however many newlines it had, becomes one " [...] " marker in the extract.
					while(extract.Contains("\n\n"))
					{
						extract = extract.Replace("\n\n","\n");
					}
					extract = extract.Replace("\n"," [...] ");
					return true;
				}
				else
				{
					return false;
				}
			}

			public bool MatchSubword(string toMatch, ref string extract)
			{
				char[] delimiters = {' ', '.', ',', ':', ';', '\'', '\n', '\r', '(', '[', ')', ']'};
				string cleanStr = TrimHTML();
				string lowerStr = cleanStr.ToLower();
				int matchPos = lowerStr.IndexOf(toMatch);
				if(matchPos >= 0)
				{
					// The extract runs from the start of the match to the next delimiter at or
					// after it, and is taken from the lowercased text. Example: in "Hello World."
					// a search for "wor" hits at 6, the '.' at 11 ends it, and the result is
					// "world". With no delimiter after the hit, the extract runs to the end.
					int endPos = lowerStr.IndexOfAny(delimiters,matchPos);
					if(endPos < 0)
						endPos = lowerStr.Length;
					extract = lowerStr.Substring(matchPos,endPos-matchPos);
					return true;
				}
				else
				{
					return false;
				}
			}
		};
		// texte brut
		[XmlArray("dataTexts"), XmlArrayItem("text")]
		public List<DataText> dataTexts;
		// html tronqué
		[XmlElement("htmlTrimed")]
		public DataText htmlTrimed;


		/// <summary>
		/// Image counterpart of DataText. resource names the image, and position uses the same
		/// ordering as the frame's data texts.
		/// </summary>
		public class DataImage
		{
			[XmlAttribute("lang")]
			public string lang;
			[XmlAttribute("addon")]
			public bool addon;
			[XmlAttribute("resource")]
			public string resource;
			[XmlAttribute("position")]
			public int position;
			
			public DataImage()
			{
				lang = string.Empty;
				addon = false;
				resource = string.Empty;
				position = 0;
			}
			
			public DataImage(DataImage img)
			{
				this.lang = img.lang;
				this.addon = img.addon;
				this.resource = img.resource;
				this.position = img.position;
			}
		};
		[XmlArray("dataImages"), XmlArrayItem("image")]
		public List<DataImage> dataImages;
		
		/* frame shape */
		[XmlArray("connections"), XmlArrayItem("connection")]
		public List<Connection> connections;
		
		/// <summary>
		/// Every list and htmlTrimed start allocated, so callers can add to them without null
		/// checks. On load, XmlSerializer uses this constructor before it reads the elements.
		/// </summary>
		public Frame()
		{
			this.id = 0;
			this.pageId = 0;
			this.chapterId = 0;
			this.type = Type.None;
			this.contentType = Content.Type.None;
			this.imgRendererType = ImageRendererType.Default;
			this.signed = false;
			this.name = string.Empty;
			this.contents = new List<Content>();
			textReferences = new List<TextReference>();
			contentReferences = new List<ContentReference>();
			this.title = new List<Title>();
			this.dataTexts = new List<DataText>();
			this.htmlTrimed = new DataText();
			this.dataImages = new List<DataImage>();
			this.connections = new List<Connection>();
			this.questions = new List<Question>();
		}
		
		/// <summary>
		/// Same defaults as the parameterless constructor, with the id supplied. M3DP passes
		/// nextFrameId here.
		/// </summary>
		public Frame(int newId)
		{
			this.id = newId;
			this.pageId = 0;
			this.chapterId = 0;
			this.type = Type.None;
			this.contentType = Content.Type.None;
			this.imgRendererType = ImageRendererType.Default;
			this.signed = false;
			this.name = string.Empty;
			this.contents = new List<Content>();
			textReferences = new List<TextReference>();
			contentReferences = new List<ContentReference>();
			this.title = new List<Title>();
			this.dataTexts = new List<DataText>();
			this.htmlTrimed = new DataText();
			this.dataImages = new List<DataImage>();
			this.connections = new List<Connection>();
			this.questions = new List<Question>();
		}
		
		/// <summary>
		/// Copies the scalar fields and builds new lists, but the lists hold the same Content,
		/// Title, Question and other objects as the source, so editing an element affects both
		/// frames. Only htmlTrimed gets its own DataText copy.
		/// </summary>
		public Frame(Frame frame)
		{
			this.id = frame.id;
			this.pageId = frame.pageId;
			this.chapterId = frame.chapterId;
			this.type = frame.type;
			this.contentType = frame.contentType;
			this.imgRendererType = frame.imgRendererType;
			this.signed = frame.signed;
			this.name = frame.name;
			this.contents = new List<Content>(frame.contents);
			this.textReferences = new List<TextReference>(frame.textReferences);
			this.contentReferences = new List<ContentReference>(frame.contentReferences);
			this.title = new List<Title>(frame.title);
			this.dataTexts = new List<DataText>(frame.dataTexts);
			this.htmlTrimed = new DataText(frame.htmlTrimed);
			this.dataImages = new List<DataImage>(frame.dataImages);
			this.connections = new List<Connection>(frame.connections);
			this.questions = new List<Question>(frame.questions);
		}

		/// <summary>
		/// Define the current frame to be a reference of an other frame identified by the given id 
		/// </summary>
		public void setRef(int frameId)
		{
			// The target id lives only in name; type alone does not say which frame is referenced.
			// Example: setRef(12) sets name to "ref-12".
			this.type = Frame.Type.Ref;
			this.name = "ref-" + frameId; 
		}
		
		/// <summary>
		/// Undefine the type to be a reference
		/// </summary>
		public void unsetRef()
		{
			// Unassigned is the type meant for when no particular type applies. Clearing name
			// removes the link that isRefOf and getFrameRef read.
			this.type = Frame.Type.Unassigned;
			this.name = string.Empty; 
		}
		
		/// <summary>
		/// Check if the current frame is a refence of an other frame identified by the given id 
		/// </summary>
		public bool isRefOf(int frameId)
		{
			// Plain string comparison, so it only matches names written as ref- plus the decimal
			// id, which is the form setRef produces.
			string refName = "ref-" + frameId;
			return (this.name == refName);
		}

		public void addConnection(int frameId)
		{
			// Appends a link to frameId with the default Left align; duplicate links are not
			// checked.
			Connection co = new Connection();
			co.frame_id = frameId;
			connections.Add(co);
		}

		public Connection getConnection(int id)
		{
			// id here is a list index, not a frame id; index 0 is the first link, which the chain
			// walkers in M3DP follow. Out-of-range indexes return null.
			if(id >= 0 && connections.Count > id)
			{
				return connections[id];
			}
			else
			{
				return null;
			}
		}

		public void removeConnection(int frameId)
		{
			// Only the first connection to frameId is removed. The loop breaks before the removal,
			// so the list is not changed while it is being enumerated.
			Connection con = null;
			foreach(Connection co in connections)
			{
				if(co.frame_id == frameId)
				{
					con = co;
					break;
				}
			}
			
			if(con != null)
			{
				connections.Remove(con);
			}
		}

		//* SECTION LANG *//

		/// <summary>
		/// Check if the current frame has a title corresponding to a given language
		/// </summary>
		public bool hasLang(string lang)
		{
			// A frame has a language exactly when one of its titles carries it. M3DP.addLang and
			// removeLang rely on this test.
			foreach(Title t in title)
			{
				if(t.lang == lang)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Add a title associated to a given language
		/// </summary>
		public void addTitle(string lang, string text)
		{
			// Updates the text in place when a title for lang already exists, so this method keeps
			// at most one title per language; otherwise it appends a new Title.
			foreach(Title t in title)
			{
				if(t.lang == lang)
				{
					t.text = text;
					return;
				}
			}
				
			Title n = new Title(lang, text);
			title.Add(n);
		}
		
		/// <summary>
		/// Remove the title associated to the given language
		/// </summary>
		public void removeTitleLang(string lang)
		{
			for(int i=0; i < this.title.Count; i++)
			{
				if(this.title[i].lang == lang)
				{
					this.title.Remove (this.title[i]);
				}
			}
		}
		
		/// <summary>
		/// Get a title associated to a given language
		/// </summary>
		public string getTitle(string lang)
		{
			// Returns the text of the first matching title or null. getTitleObject returns the
			// Title itself so callers can edit it.
			foreach(Title t in title)
			{
				if(t.lang == lang)
					return t.text;
			}
			
			return null;
		}
		
		public Title getTitleObject(string lang)
		{
			foreach(Title t in title)
			{
				if(t.lang == lang)
				{
					return t;
				}
			}
			
			return null;
		}

		/// <summary>
		/// The lookup needs both language and position, because each position can hold one entry
		/// per language.
		/// </summary>
		public DataImage getDataImage(string lang, int pos)
		{
			foreach(DataImage img in this.dataImages)
			{
				if(img.position == pos && lang == img.lang)
				{
					return img;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds at the given position without moving existing items, so two items can share a
		/// position if the caller reuses one.
		/// </summary>
		public DataImage addDataImage(string lang, int position)
		{
			DataImage img = new DataImage();
			img.position = position;
			img.lang = lang;
			this.dataImages.Add(img);
			return img;
		}

		public void removeDataImage(DataImage img)
		{
			// Reads the position before removal, then moves every image and text after it down by
			// one to close the gap. Example: with items at 0, 1 and 2, removing 1 leaves positions
			// 0 and 1. Entries in other languages at the removed position are neither removed nor
			// shifted.
			int dataPosition = img.position;

			this.dataImages.Remove(img);
			
			// updating all other dataImages
			foreach(DataImage i in dataImages)
			{
				if(i.position > dataPosition)
				{
					i.position--;
				}
			}
			
			// updating all dataTexts
			foreach(DataText txt in dataTexts)
			{
				if(txt.position > dataPosition)
				{
					txt.position--;
				}
			}
		}

		public void moveUpDataItem(int itemPosition)
		{
			// Swaps the item with the one above it by adjusting positions in both lists. The else
			// keeps an entry that just moved from otherPosition to itemPosition from being moved
			// back in the same pass. Example: moving 2 up turns 1 into 2 and 2 into 1, for every
			// language at those positions.
			if(itemPosition == 0) // if first element
				return;

			int otherPosition = itemPosition - 1;
			
			foreach(DataImage dataImage in dataImages)
			{
				if(dataImage.position == otherPosition)
				{
					dataImage.position++;
				}
				else
					if(dataImage.position == itemPosition)
						dataImage.position--;
			}
			
			foreach(DataText dataText in dataTexts)
			{
				if(dataText.position == otherPosition)
				{
					dataText.position++;
				}
				else
					if(dataText.position == itemPosition)
						dataText.position--;
			}
		}
		
		public void moveDownDataItem(int itemPosition)
		{
			// Mirrors moveUpDataItem in the other direction. The last-element check compares
			// against the combined number of images and texts in the frame.
			int otherPosition = itemPosition + 1;
			
			if(otherPosition >= this.dataImages.Count + this.dataTexts.Count) // if last element
				return;

			foreach(DataImage dataImage in dataImages)
			{
				if(dataImage.position == otherPosition)
				{
					dataImage.position--;
				}
				else
				if(dataImage.position == itemPosition)
					dataImage.position++;
			}
			
			foreach(DataText dataText in dataTexts)
			{
				if(dataText.position == otherPosition)
				{
					dataText.position--;
				}
				else
				if(dataText.position == itemPosition)
					dataText.position++;
			}
		}
		
		public DataText getDataText(string lang, int pos)
		{
			foreach(DataText txt in this.dataTexts)
			{
				if(txt.position == pos && txt.lang == lang)
				{
					return txt;
				}
			}
			return null;
		}
		
		public DataText addDataText(string lang, int position)
		{
			DataText txt = new DataText();
			txt.position = position;
			txt.lang = lang;
			this.dataTexts.Add(txt);
			return txt;
		}
		
		public void removeDataText(DataText txt)
		{
			// Applies the same gap closing as removeDataImage after the text is removed.
			int dataPosition = txt.position;
			
			this.dataTexts.Remove(txt);

			// updating all dataImages
			foreach(DataImage dataImage in dataImages)
			{
				if(dataImage.position > dataPosition)
				{
					dataImage.position--;
				}
			}
			
			// updating all other dataTexts
			foreach(DataText dataText in dataTexts)
			{
				if(dataText.position > dataPosition)
				{
					dataText.position--;
				}
			}
		}
	
		// Existance check
		
		public bool hasContentType(Content.Type type)
		{
			// Returns true as soon as one content of the type exists, whether it is an addon or
			// not.
			bool contentTypeExists = false;
			
			foreach(Content co in contents)
			{
				if(co.type == type)
				{
					contentTypeExists = true;
					break;
				}
			}
			
			return contentTypeExists;
		}

		public void generateContentIndex()
		{
			// Rebuilt from scratch on each call. Contents without a publicName are skipped, and
			// among contents that share an index only the first one with a publicName gets a
			// reference. Example: indexes 0, 0 and 1, all named, yield references for the first 0
			// and for 1.
			contentReferences.Clear();
			foreach(Content content in contents)
			{
				if(contentReferences.Find(r => r.contentId == content.index) == null)
				if(content.publicName.Length > 0)
					contentReferences.Add(new ContentReference(this,content));
			}
		}

		public Content addContent(Content.Type type, string la, bool addon, string res)
		{
			// index stays 0 here. The overload below sets it explicitly, for frames that hold
			// several items of one type.
			Content co = new Content(type, la);
			co.addon = addon;
			co.resource = res;
			contents.Add(co);
			return co;
		}
		
		public Content addContent(Content.Type type, int index, string la, bool addon, string res)
		{
			Content co = new Content(type, la);
			co.index = index;
			co.addon = addon;
			co.resource = res;
			contents.Add(co);
			return co;
		}
		
		public void removeContent(Content content)
		{
			if(contents.Contains(content))
			{
				contents.Remove(content);
			}
		}
		
		public void removeContent(Content.Type type)
		{
			// Matches are collected first and removed afterwards, because removing from a List
			// while a foreach walks it throws InvalidOperationException.
			List<Content> removeList = new List<Content>();
			
			foreach(Content co in contents)
			{
				if(co.type == type)
				{
					removeList.Add(co);
				}
			}
			
			if(removeList.Count > 0)
			{
				foreach(Content co in removeList)
				{
					contents.Remove(co);
				}
				
				removeList.Clear();
			}
		}

		public void removeContent(Content.Type type, int id)
		{
			List<Content> removeList = new List<Content>();
			
			foreach(Content co in contents)
			{
				if(co.type == type && co.index == id)
				{
					removeList.Add(co);
				}
			}
			
			if(removeList.Count > 0)
			{
				foreach(Content co in removeList)
				{
					contents.Remove(co);
				}
				
				removeList.Clear();
			}
		}
		
		public void setContentParam(Content.Type type, bool addon)
		{
			// Only the first content of the type is changed.
			foreach(Content c in this.contents)
			{
				if(c.type == type)
				{
					c.addon = addon;
					break;
				}
			}
		}

		/// <summary>
		/// Returns the first content of the type in list order, which may be an addon item.
		/// </summary>
		public Content getContent(Content.Type type)
		{
			foreach(Content content in this.contents)
			{
				if(content.type == type)
					return content;
			}
			
			return null;
		}
		
		public Content getContent(Content.Type type, string language)
		{
			foreach(Content content in this.contents)
			{
				if(content.type == type && content.lang == language)
					return content;
			}
			
			return null;
		}
		
		public Content getContent(Content.Type type, int index, string language)
		{
			foreach(Content content in this.contents)
			{
				if(content.type == type && content.index == index && content.lang == language)
					return content;
			}
			
			return null;
		}

		public Content getContentAddon(Content content)
		{
			// Finds the addon companion of a content: same index, same language, with addon set.
			// The type is not compared, so an addon of another type with the same index and
			// language also matches.
			Content candidate = null;
			
			foreach(Content co in this.contents)
			{
				if(co.index == content.index && co.lang == content.lang && co.addon == true)
				{
					candidate = co;
					break;
				}
			}
			
			return candidate;
		}

		public Content getContentAddon(int index, string language)
		{
			Content candidate = null;
			
			foreach(Content co in this.contents)
			{
				if(co.index == index && co.lang == language && co.addon == true)
				{
					candidate = co;
					break;
				}
			}
			
			return candidate;
		}
		
		public List<Content> getContentList(Content.Type type)
		{
			List<Content> cs = new List<Content>();
			
			foreach(Content c in this.contents)
			{
				if(c.type == type)
					cs.Add(c);
			}
			
			return cs;
		}

		public List<Content> getContentListOrderByIndex(Content.Type type)
		{
			// Builds a list of c nulls, then places each non-addon content of the type into the
			// slot named by its index; RemoveAt followed by Insert keeps the length at c. Example:
			// three items with indexes 2, 0 and 1 come out in order 0, 1, 2. Every index must be
			// below c or RemoveAt throws, and a slot that no item claims stays null.
			int c = this.contentCount(type);
			List<Content> cs = new List<Content>(c);
			for(int i = 0; i < c; i++)
				cs.Add(null);
			
			foreach(Content co in this.contents)
			{
				if(co.type == type && co.addon == false)
				{
					cs.RemoveAt(co.index);
					cs.Insert(co.index, co);
				}
			}

			return cs;
		}
		
		/// <summary>
		/// Unlike the single-argument overload, this one leaves out addon items.
		/// </summary>
		public List<Content> getContentList(Content.Type type, string lang)
		{
			List<Content> cs = new List<Content>();
			
			foreach(Content c in this.contents)
			{
				if(c.type == type && c.lang == lang && c.addon == false)
					cs.Add(c);
			}
			
			return cs;
		}

		public List<Content> getContentListOrderByIndex(Content.Type type, string lang)
		{
			// Same slotting restricted to one language. c counts only that language's non-addon
			// items, so indexes must run from 0 within each language.
			int c = this.contentCount(type, lang);
			List<Content> cs = new List<Content>(c);
			for(int i = 0; i < c; i++)
				cs.Add(null);
			
			foreach(Content co in this.contents)
			{
				if(co.type == type && co.lang == lang && co.addon == false)
				{
					cs.RemoveAt(co.index);
					cs.Insert(co.index, co);
				}
			}
			
			return cs;
		}
		
		/// <summary>
		/// Addon items are not counted, which matches the slot count used by
		/// getContentListOrderByIndex.
		/// </summary>
		public int contentCount(Content.Type type)
		{
			int c = 0;
			
			foreach(Content content in this.contents)
			{
				if(content.type == type && content.addon == false)
					c++;
			}
			
			return c;
		}
		
		public int contentCount(Content.Type type, string lang)
		{
			int c = 0;
			
			foreach(Content content in this.contents)
			{
				if(content.type == type && content.lang == lang && content.addon == false)
					c++;
			}
			
			return c;
		}

		/*
		 * Question Related Functions
		 */
		public Question addQuestion(string[] langs)
		{
			// Seeds one empty question text per given language, then appends the question to this
			// frame.
			Question q = new Question();
			foreach(string lang in langs)
			{
				q.addText(string.Empty, lang);
			}
			this.questions.Add(q);
			return q;
		}
		
		public void removeQuestion(Question question)
		{
			if(this.questions.Contains(question))
			{
				this.questions.Remove(question);
			}
		}
	};
	
	/// <summary>
	/// Saved as the config element of the root; useHistory defaults to false.
	/// </summary>
	public class Config
	{
		public bool useHistory;

		public Config()
		{
			this.useHistory = false;
		}
		
		public Config(Config config)
		{
			this.useHistory = config.useHistory;
		}
	};
	
	/// <summary>
	/// Legend for one 3D object. name is written as the object attribute and holds the game
	/// object's name set by M3DP.addLegend, alongside per-language titles and a list of Part
	/// entries for the object's pieces.
	/// </summary>
	public class Legend
	{
		[XmlAttribute("object")]
		public string name;
		[XmlAttribute("highlightableItemCount")]
		public int highlightableItemCount;
		[XmlAttribute("hideableItemCount")]
		public int hideableItemCount;

		[XmlArray("titles"), XmlArrayItem("title")]
		public List<Title> title;
		[XmlArray("parts"), XmlArrayItem("part")]
		public List<Part> parts;

		public Legend()
		{
			this.name = string.Empty;
			this.highlightableItemCount = 0;
			this.hideableItemCount = 0;
			this.title = new List<Title>();
			this.parts = new List<Part>();
		}
		
		public Legend(Legend legend)
		{
			this.name = legend.name;
			this.highlightableItemCount = legend.highlightableItemCount;
			this.hideableItemCount = legend.hideableItemCount;
			this.title = new List<Title>(legend.title);
			this.parts = new List<Part>(legend.parts);
		}
		
		public Legend(string lName)
		{
			this.name = lName;
			this.highlightableItemCount = 0;
			this.hideableItemCount = 0;
			this.title = new List<Title>();
			this.parts = new List<Part>();
		}

		/// <summary>
		/// Appends without checking for an existing part with the same entitle; findByEntitle
		/// returns only the first match.
		/// </summary>
		public Part addPart(string entitle)
		{
			Part legendPart = new Part();
			legendPart.entitle = entitle;
			this.parts.Add(legendPart);
			return legendPart;
		}
		
		public void removePart(Part part)
		{
			if(this.parts.Contains(part))
			{
				this.parts.Remove(part);
			}
		}

		// lang
	
		/// <summary>
		/// Check if the current frame has a title corresponding to a given language
		/// </summary>
		public bool hasLang(string lang)
		{
			foreach(Title t in title)
			{
				if(t.lang == lang)
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Add a title associated to a given language
		/// </summary>
		public void addTitle(string lang, string text)
		{
			// Always appends, unlike Frame.addTitle, so calling it for a language already present
			// adds a second Title that getTitle never returns.
			Title t = new Title(lang, text);
			this.title.Add(t);
		}
		
		/// <summary>
		/// Remove the title associated to the given language
		/// </summary>
		public void removeTitleLang(string lang)
		{
			for(int i=0; i < this.title.Count; i++)
			{
				if(this.title[i].lang == lang)
				{
					this.title.Remove (this.title[i]);
				}
			}
		}
		
		/// <summary>
		/// Get a title associated to a given language
		/// </summary>
		public string getTitle(string lang)
		{
			foreach(Title t in title)
			{
				if(t.lang == lang)
					return t.text;
			}
			
			return null;
		}
		
		public Title getTitleObject(string lang)
		{
			foreach(Title t in title)
			{
				if(t.lang == lang)
				{
					return t;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Update the highlight position of the legendPart.
		/// </summary>
		/// <returns>
		/// True if the position was updated. False if did not need an update or unauthorized value (new vs current : negative, equal)
		/// </returns>
		/// <param name='part'>
		/// The part to update.
		/// </param>
		/// <param name='newPosition'>
		/// The new position to assign to the LegendPart.
		/// </param>
		public bool updatePartPosition(Part part, int newPosition)
		{
			// Rejects negative values and unchanged ones. Other parts may share the new position,
			// and findAllPartByPosition returns them together.
			if(part.position == newPosition || newPosition < 0)
				return false;

			part.position = newPosition;
			return true;
		}

		/// <summary>
		/// Return a Part girth given its entitle
		/// </summary>
		/// <returns>
		/// The Part its entitle matches the entitle in parameter, or null
		/// </returns>
		/// <param name='entitle'>
		/// The entitle to match.
		/// </param>
		public Part findByEntitle(string entitle)
		{
			return this.parts.Find(p => p.entitle == entitle);
		}

		/// <summary>
		/// Return all Parts girth their positions match
		/// </summary>
		/// <returns>
		/// A new list containing all parts matching, empty if none.
		/// </returns>
		/// <param name='position'>
		/// The Position to match.
		/// </param>
		/// 
		public List<Part> findAllPartByPosition(int position)
		{
			return this.parts.FindAll(p => p.position == position);
		}

		/// <summary>
		/// Sorts the parts list from lower ordered element to greater.
		/// </summary>
		public void sortPartByPosition()
		{
			this.parts.Sort(byPosition);
		}
		
		/// <summary>
		/// Compares position value of the two objects of type Legend.Part. Ordering them as follow
		/// reference will be set before test if reference.position > test.position. After if equals, the
		/// function returns 0, which will not change the previous order.
		/// </summary>
		public static int byPosition(Part reference, Part test)
		{
			if(reference.position > test.position)
				return 1;
			if(reference.position == test.position)
				return 0;
			return -1;
		}
		
		/// <summary>
		/// One named piece of a legend, identified by entitle. M3DP.addLang and setLegendPartTitle
		/// fill each per-language list in step, one entry per language in each, and parts can nest
		/// through parts.
		/// </summary>
		public class Part
		{
			public enum ReferenceType
			{
				None,
				Price,
				Connection,
				Url
			};

			[XmlAttribute("entitle")]
			public string entitle; // the name, figured in the 3D model
			[XmlAttribute("name")]
			public string name;
			[XmlAttribute("highlightable")]
			public bool highlightable; // allow selection of the part in the UI
			[XmlAttribute("hideable")]
			public bool hideable;
			[XmlAttribute("position")]
			public int position;
			[XmlElement("highlightColor")]
			public Color highlightColor; // overriden from PosPin's default highlight color
			[XmlArray("parts"), XmlArrayItem("part")]
			public List<Part> parts; // sub parts of the current legend
			[XmlArray("titles"), XmlArrayItem("title")]
			public List<Title> title;
			[XmlArray("popupTitles"), XmlArrayItem("title")]
			public List<Text> popupTitle;
			[XmlArray("texts"), XmlArrayItem("text")]
			public List<Text> description;
			[XmlArray("image"), XmlArrayItem("image")]
			public List<Image> image;
			[XmlElement("referenceType")]
			public ReferenceType referenceType;
			[XmlArray("references"), XmlArrayItem("reference")]
			public List<Text> reference;
			[XmlArray("hlinks"), XmlArrayItem("hlink")]
			public List<Text> hlink;
		
			/// <summary>
			/// name is left null here, while the other strings start empty; highlightable and
			/// hideable start true.
			/// </summary>
			public Part()
			{
				this.entitle = string.Empty;
				this.highlightable = true;
				this.highlightColor = Color.magenta;
				this.hideable = true;
				this.position = 0;
				this.referenceType = ReferenceType.None;
				this.title = new List<Title>();
				this.parts = new List<Part>();
				this.popupTitle = new List<Text>();
				this.description = new List<Text>();
				this.image = new List<Image>();
				this.reference = new List<Text>();
				this.hlink = new List<Text>();
			}
			
			public Part(Part part)
			{
				this.entitle = part.entitle;
				this.name = part.name;
				this.highlightable = part.highlightable;
				this.highlightColor = part.highlightColor;
				this.hideable = part.hideable;
				this.position = part.position;
				this.referenceType = part.referenceType;
				this.title = new List<Title>(part.title);
				this.parts = new List<Part>(part.parts);
				this.popupTitle = new List<Text>(part.popupTitle);
				this.description = new List<Text>(part.description);
				this.image = new List<Image>(part.image);
				this.reference = new List<Text>(part.reference);
				this.hlink = new List<Text>(part.hlink);
			}
			
			/*
			 * Language section
			 */
			
			/// <summary>
			/// Check if the current frame has a title corresponding to a given language
			/// </summary>
			public bool hasLang(string lang)
			{
				foreach(Title t in title)
				{
					if(t.lang == lang)
						return true;
				}
				
				return false;
			}
			
			
			/// <summary>
			/// Add a title associated to a given language
			/// </summary>
			public void addTitle(string lang, string text)
			{
				Title t = new Title(lang, text);
				t.lang = lang;
				t.text = text;
				this.title.Add(t);
			}

			/*
			 * 
			 * 	Legend parts and subparts
			 * 
			 */
			
			public void addPart(string entitle)
			{
				Legend.Part lp = new Legend.Part();
				lp.entitle = entitle;
				this.parts.Add(lp);
			}
			
			public void removePart(Part part)
			{
				if(this.parts.Contains(part))
				{
					this.parts.Remove(part);
				}
			}
			
			public void addPopupTitle(string lang, string text)
			{
				Text t = new Text();
				t.lang = lang;
				t.text = text;
				this.popupTitle.Add(t);
			}
			
			public void addDescription(string lang, string text)
			{
				Text t = new Text();
				t.lang = lang;
				t.text = text;
				this.description.Add(t);
			}
			
			public void addImage(string lang, string resource)
			{
				Image i = new Image();
				i.lang = lang;
				i.resource = resource;
				this.image.Add(i);
			}
			
			public void addReference(string lang, string link)
			{
				Text t = new Text();
				t.lang = lang;
				t.text = link;
				this.reference.Add(t);
			}
			
			public void addHLink(string lang, string link)
			{
				Text t = new Text();
				t.lang = lang;
				t.text = link;
				this.hlink.Add(t);
			}

			// sous legende

			/// <summary>
			/// Return a Part girth given its entitle
			/// </summary>
			/// <returns>
			/// The Part its entitle matches the entitle in parameter, or null
			/// </returns>
			/// <param name='entitle'>
			/// The entitle to match.
			/// </param>
			public Legend.Part findByEntitle(string entitle)
			{
				return this.parts.Find(p => p.entitle == entitle);
			}

			/*
			 * Delete lang section
			 */
			
			public void removeTitleLang(string lang)
			{
				for(int i=0; i < this.title.Count; i++)
				{
					if(this.title[i].lang == lang)
					{
						this.title.Remove(this.title[i]);
					}
				}
			}
			
			public void removePopupTitleLang(string lang)
			{
				for(int i=0; i < this.popupTitle.Count; i++)
				{
					if(this.popupTitle[i].lang == lang)
					{
						this.popupTitle.Remove(this.popupTitle[i]);
					}
				}
			}
			
			public void removeDescriptionLang(string lang)
			{
				for(int i=0; i < this.description.Count; i++)
				{
					if(this.description[i].lang == lang)
					{
						this.description.Remove(this.description[i]);
					}
				}
			}
			
			public void removeImageLang(string lang)
			{
				for(int i=0; i < this.image.Count; i++)
				{
					if(this.image[i].lang == lang)
					{
						this.image.Remove(this.image[i]);
					}
				}
			}
			
			public void removeReferenceLang(string lang)
			{
				for(int i=0; i < this.reference.Count; i++)
				{
					if(this.reference[i].lang == lang)
					{
						this.reference.Remove(this.reference[i]);
					}
				}
			}
			
			public void removeHLinkLang(string lang)
			{
				for(int i=0; i < this.hlink.Count; i++)
				{
					if(this.hlink[i].lang == lang)
					{
						this.hlink.Remove(this.hlink[i]);
					}
				}
			}
			
			
			/*
			 * Get text according to lang
			 */
						
			/// <summary>
			/// Get a title associated to a given language
			/// </summary>
			public string getTitle(string lang)
			{
				foreach(Title t in title)
				{
					if(t.lang == lang)
						return t.text;
				}
				
				return null;
			}
			
			public Title getTitleObject(string lang)
			{
				foreach(Title t in title)
				{
					if(t.lang == lang)
					{
						return t;
					}
				}
				
				return null;
			}
			
			/// <summary>
			/// Get a popup title associated to a given language
			/// </summary>
			public string getPopupTitle(string lang)
			{
				foreach(Text t in popupTitle)
				{
					if(t.lang == lang)
						return t.text;
				}
				
				return null;
			}
			
			public Text getPopupTitleObject(string lang)
			{
				foreach(Text t in popupTitle)
				{
					if(t.lang == lang)
					{
						return t;
					}
				}
				
				return null;
			}
			
			/// <summary>
			/// Get a description associated to a given language
			/// </summary>
			public string getDescription(string lang)
			{
				foreach(Text t in description)
				{
					if(t.lang == lang)
						return t.text;
				}
				
				return null;
			}
			
			public Text getDescriptionObject(string lang)
			{
				foreach(Text t in description)
				{
					if(t.lang == lang)
					{
						return t;
					}
				}
				
				return null;
			}
			
			public string getImageResource(string lang)
			{
				foreach(Image i in image)
				{
					if(i.lang == lang)
						return i.resource;
				}
				
				return null;
			}
			
			public Image getImageObject(string lang)
			{
				foreach(Image i in image)
				{
					if(i.lang == lang)
					{
						return i;
					}
				}
				
				return null;
			}
			
			/// <summary>
			/// Get a reference associated to a given language
			/// </summary>
			public string getReference(string lang)
			{
				foreach(Text t in reference)
				{
					if(t.lang == lang)
						return t.text;
				}
				
				return null;
			}
			
			public Text getReferenceObject(string lang)
			{
				foreach(Text t in reference)
				{
					if(t.lang == lang)
					{
						return t;
					}
				}
				
				return null;
			}
			
			/// <summary>
			/// Get a hyperlink associated to a given language
			/// </summary>
			public string getHLink(string lang)
			{
				foreach(Text t in hlink)
				{
					if(t.lang == lang)
						return t.text;
				}
				
				return null;
			}
			
			public Text getHLinkObject(string lang)
			{
				foreach(Text t in hlink)
				{
					if(t.lang == lang)
					{
						return t;
					}
				}
				
				return null;
			}

			/// <summary>
			/// Excluded from XML so the count is not written beside the parts list it is derived
			/// from.
			/// </summary>
			[XmlIgnore]
			public int partCount
			{
				get
				{
					return this.parts.Count;
				}
			}
		};
	};

	// m3dp item

	[XmlAttribute("version")]
	public string version;
	[XmlAttribute("type")]
	public Type type;

	/// <summary>
	/// Space-separated list of language codes for the whole document, such as "en fr". getListLang
	/// turns it into a list, and addLang appends to it.
	/// </summary>
	public string lang;
	public string defaultLanguage;
	
	public string name;
	
	/// <summary>
	/// Next id for a frame or cover. It starts at 1, and the creation methods and genId each use it
	/// and then add one, so ids are not handed out twice even after deleteFrame.
	/// </summary>
	public int nextFrameId;
	
	public Config config;
	
	[XmlArray("cover"), XmlArrayItem("frame")]
	public List<Frame> coverFrames;
	[XmlArray("frames"), XmlArrayItem("frame")]
	public List<Frame> frames;
	[XmlArray("legends"), XmlArrayItem("legend")]
	public List<Legend> legends;
	
	public M3DP ()
	{
		this.version = string.Empty;
		this.type = Type.None;
		this.name = string.Empty;
		this.lang = string.Empty;
		this.defaultLanguage = string.Empty;
		this.nextFrameId = 1;
		this.config = new M3DP.Config();
		this.coverFrames = new List<Frame>();
		this.frames = new List<Frame>();
		this.legends = new List<Legend>();
	}

	public void save (string path)
	{
		XmlSerializer xmls = new XmlSerializer (typeof(M3DP));
		
		// Creates the file first when it is missing; the writer then truncates it (append is
		// false) and writes the XML as UTF-16.
		if (!File.Exists (path)) {
			Stream fs = File.Create (path);
			fs.Close ();
		}
	
		StreamWriter fileWriter = new StreamWriter (path, false, Encoding.Unicode);
		if (fileWriter == null) {
			return;
		}
	
		// Close runs in finally so the file handle is released even when serialization throws; the
		// exception still reaches the caller.
		try {
			xmls.Serialize (fileWriter, this);
		}
		finally {
			fileWriter.Close ();
		}
	}
	
	//Static function
	public static M3DP create (string path)
	{
		// Refuses to overwrite: returns null when the path exists, otherwise writes a document
		// with default values and returns it.
		if (File.Exists (path)) {
			return null;
		}

		M3DP m = new M3DP();
		m.save (path);
		return m;
	}

	public static M3DP load (string path)
	{
		// Returns null when the file is missing, when the stream cannot be read, or when
		// CanDeserialize rejects the root element (it must be m3dp). Exceptions from Deserialize
		// propagate after the stream is closed.
		if (!File.Exists (path)) {
			return null;
		}

		XmlReader reader;
		XmlSerializer serializer = new XmlSerializer(typeof(M3DP));
		Stream fileStream = new FileStream(path, FileMode.Open);
		M3DP m3dp = null;
		
		try {
			if(fileStream.CanRead) {
				// XmlResolver is set to null so that external resources referenced by the document
				// are not resolved while reading.
				reader = new XmlTextReader(fileStream) { XmlResolver = null };
				if(reader == null || !serializer.CanDeserialize(reader)) {
					m3dp = null;
				}
				else {
					m3dp = serializer.Deserialize(reader) as M3DP;
				}
			}
		}
		finally {
			fileStream.Close();
		}
		
		return m3dp;
	}

    //Static function
    public static M3DP loadFromText(string text)
    {
        // Same check and deserialization as load, but reading from an in-memory string; returns
        // null when CanDeserialize rejects the root element.
        XmlReader reader;
        XmlSerializer serializer = new XmlSerializer(typeof(M3DP));
        StringReader stringReader = new StringReader(text);
        reader = new XmlTextReader(stringReader) { XmlResolver = null };
        M3DP m3dp = null;


        if (!serializer.CanDeserialize(reader))
        {
            m3dp = null;
        }
        else
        {
            m3dp = serializer.Deserialize(reader) as M3DP;
        }

        return m3dp;
    }
	
	// frames management
	public Frame getNewFrame(Frame.Type type)
	{
		// Takes the next id and adds an empty title for each document language, but does not add
		// the frame to frames. The caller decides where the frame goes, as createParentFrame does.
		Frame ret = new Frame(this.nextFrameId);
		nextFrameId = nextFrameId + 1;
		ret.type = type;

		List<string> langs = this.getListLang();

		foreach(string l in langs)
		{
			if(!ret.hasLang(l))
				ret.addTitle(l, string.Empty);
		}
		
		return ret;
	}
	
	// create a new frame
	public Frame createNewFrame(Frame.Type type, int parentId)
	{
		// Adds the frame to frames before setting titles and links. When parentId is not negative
		// and names an existing frame, that parent gets a connection to this frame appended after
		// any it already has; otherwise the frame stays unlinked.
		Frame frame = new Frame(this.nextFrameId);
		frame.type = type;
		nextFrameId = nextFrameId + 1;
		
		frames.Add(frame);

		// setting the title for all languages
		List<string> langs = this.getListLang();
		
		foreach(string l in langs)
		{
			if(!frame.hasLang(l))
				frame.addTitle(l, string.Empty);
		}

		if(parentId >= 0)
		{
			Frame parent;
			
			// créer la frame en reférencant le parent comme frame connecté
			if((parent = getFrame(parentId)) != null)
			{
				Connection co = new Connection();
				co.frame_id = frame.id;
				
				// add the connection
				parent.connections.Add(co);
			}
		}

		return frame;
	}
	
	/// <summary>
	/// Covers go to coverFrames, not frames, and get no titles here, unlike in createNewFrame.
	/// </summary>
	public Frame createNewCover(Frame.Type type)
	{
		Frame cover = new Frame(this.nextFrameId);
		cover.type = type;
		nextFrameId = nextFrameId + 1;

		coverFrames.Add(cover);
		
		return cover;
	}

	// copy frame (uniquement dans la console)
	public Frame copyFrame(int srcId)
	{
		// Returns null for an unknown id. Otherwise it returns a new unlinked frame that takes
		// only the source's type, with a fresh id and empty titles.
		if(!frameExists(srcId))
			return null;
		
		Frame src;
		
		src = getFrame (srcId);
		
		Frame copied = createNewFrame(src.type, -1);

		return copied;
	}

	/* function to create a new frame connected to a given frame
     * create a parent frame befor the connected frame
     */
	public Frame createParentFrame(int childId)
	{
		// Builds a Normal frame linked to the child and adds it to frames. Connections that
		// already pointed at the child are left as they were, and null is returned when childId is
		// unknown.
		Frame connected;
		
		// get the connected frame
		if(!((connected = getFrame(childId)) != null))
		{
			return null;
		}
			
		Frame parent = getNewFrame(Frame.Type.Normal);
	
		// setting the connection parent->child
		parent.addConnection(connected.id);
		
		// adding it to the pool
		this.frames.Add(parent);
		
		return parent;
	}

	// delete a frame
	public void deleteFrame(int frameId)
	{
		Frame frame;
		
		if((frame = getFrame(frameId)) != null)
		{
			deleteFrame(frame);
		}
	}
	
	// delete a frame
	public void deleteFrame(Frame frame)
	{
		// parcourir toutes les pages pour remettre a jour les connexions
		foreach(Frame f in frames)
		{
			// Each frame drops its first link to the deleted frame, and Ref frames that point at
			// it are reset to Unassigned with an empty name.
			f.removeConnection(frame.id);

			// If the frame is a ref, unset this->ref
			if(f.type == Frame.Type.Ref && f.isRefOf(frame.id))
			{
				f.unsetRef();
			}
		}
		
		// remove the frame from the list
		frames.Remove(frame);
	}

	// get frame with the given id
	public Frame getFrame(int id)
	{
		// Searches frames only, so cover ids return null here; use getCover for those.
		foreach(Frame f in frames)
		{
			if(f.id == id)
				return f;
		}
		
		return null;
	}
	
	// get the covers other than the main cover
	public List<Frame> getCoverList()
	{
		List<Frame> cList = new List<Frame>();
		
		foreach(Frame s in coverFrames)
		{
			if(s.type != Frame.Type.MainCover)
				cList.Add(s);
		}
		
		return cList;
	}
	
	// get cover with the given id
	public Frame getCover(int id)
	{
		foreach(Frame s in coverFrames)
		{
			if(s.id == id)
				return s;
		}
		
		return null;
	}
	
	// get the main cover
	public Frame getMainCover()
	{
		// Returns the first cover of type MainCover, or null if there is none.
		foreach(Frame s in coverFrames)
		{
			if(s.type == Frame.Type.MainCover)
				return s;
		}
		
		return null;
	}
	
	// get index of the table of the given cover
	public int getCoverPosition(Frame cover)
	{
		return coverFrames.IndexOf(cover);
	}

	// get the cover of a given frame
	public Frame getParentCover(Frame frame)
	{
		// For each cover, walks the chain of first connections starting from the cover and returns
		// the cover whose chain reaches frame's id. Frames reached only through a second or later
		// connection are not found. getFrame looks only in frames, so the chain continues through
		// content frames only.
		Frame current;
		
		foreach(Frame cover in this.coverFrames)
		{
			current = cover;
			while(current != null)
			{
				if(current.id == frame.id)
				{
					return cover;
				}
				else
				{
					if( current.connections.Count > 0)
						current = getFrame(current.connections[0].frame_id);
					else
						current = null;
				}

			}
		}
		
		return null;
	}

	// get frames contained in a given section
	public List<Frame> getSectionItems(Frame cover)
	{
		// The result begins with the first MainCover cover, then lists the frames on cover's
		// first-connection chain in order; cover itself is not added unless it is that main cover.
		// Example: main cover M and a cover C linking to 5, which links to 7, gives M, 5, 7.
		Frame current;
		
		List<Frame> res = new List<Frame>();
		
		foreach(Frame c in this.coverFrames)
		{
			if(c.type == Frame.Type.MainCover)
			{
				res.Add(c);
				break;
			}
		}
		
		if(cover.getConnection(0) == null) { return res; }
		else { current = getFrame(cover.getConnection(0).frame_id); }

		
		while(current != null)
		{
			res.Add(current);
			if(current.getConnection(0) != null)
				current = getFrame(current.getConnection(0).frame_id);
			else
				current = null;
		}
		
		return res;
	}

	// get a custom frame list for the editor
	public List<Frame> getEditorFrameList()
	{
		// Returns only Normal frames; Ref, Linked and other types are left out.
		List<Frame> editorFrames = new List<Frame>();
		
		foreach(Frame f in this.frames)
		{
			if(f.type == Frame.Type.Normal)
				editorFrames.Add(f);
		}
		
		return editorFrames;
	}

	/// <summary>
	/// Returns null unless original is a Ref frame; otherwise it parses the id after the '-' in
	/// name. Example: the name "ref-12" resolves to frame 12, or to null if no frame has that id.
	/// </summary>
	public Frame getFrameRef(Frame original)
	{
		if(original.type != Frame.Type.Ref)
		{
			return null;
		}
		
		int frameId = int.Parse(original.name.Split('-')[1]);
		
		return getFrame(frameId);
	}

	// check if the given frame exists
	public bool frameExists(int frameId)
	{
		foreach(Frame f in frames)
		{
			if(f.id == frameId)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Hands out an id from the same counter the frame creators use, so ids from here do not
	/// collide with frames created later.
	/// </summary>
	public int genId()
	{
		int id = this.nextFrameId;
		
		this.nextFrameId++;
		
		return id;
	}
	
	// section lang
	
	public List<string> getListLang()
	{
		// A null lang gives an empty list, and empty tokens from leading or doubled spaces are
		// dropped. Example: addLang on an empty lang produces " fr", which yields just fr.
		List<string> res = new List<string>();

		if(lang == null)
		{
			return res;
		}

		string[] langs = lang.Split(' ');

		for(int i=0; i < langs.Length; i++)
		{
			if(langs[i].Length > 0)
				res.Add(langs[i]);
		}

		return res;
	}

	/// <summary>
	/// Exact token match on the space-separated list; empty tokens are skipped.
	/// </summary>
	public bool hasLang(string language)
	{
		string[] langs = lang.Split(' ');
		
		for(int i=0; i < langs.Length; i++)
		{
			if( langs[i].Length > 0 && langs[i] == language)
				return true;
		}

		return false;
	}
	
	public void addLang(string name)
	{
		// Appends with a leading space and does not check for duplicates. Frames and covers get an
		// empty title only if they lack the language. Legends get a title unconditionally, and
		// each top-level part that lacks the language gets a title from the last '_' segment of
		// its entitle plus an empty popup title, description, image, reference and hyperlink.
		// Example: entitle Body_Wheel_Left gives the title Left.
		this.lang = this.lang + " " + name;

		// add in frame
		foreach(Frame frame in this.frames)
		{			
			if(!frame.hasLang(name))
			{
				frame.addTitle(name, string.Empty);
			}
		}
		
		// ... in cover
		foreach(Frame cover in this.coverFrames)
		{
			if(!cover.hasLang(name))
			{
				cover.addTitle(name, string.Empty);
			}
		}

		// ... in legend
		foreach(Legend legend in this.legends)
		{
			legend.addTitle(name, string.Empty);
			foreach(Legend.Part lPart in legend.parts)
			{
				string title;
				string[] titles = lPart.entitle.Split('_');
				if(titles.Length > 0)
					title = titles[titles.Length-1];
				else
					title = string.Empty;

				if(!lPart.hasLang(name))
				{
					lPart.addTitle(name, title);
					lPart.addPopupTitle(name, string.Empty);
					lPart.addDescription(name, string.Empty);
					lPart.addImage(name, string.Empty);
					lPart.addReference(name, string.Empty);
					lPart.addHLink(name, string.Empty);
				}
			}
		}
	}
	
	public void removeLang(string name)
	{
		// Rebuilds lang from the tokens that differ from name, putting a space only between kept
		// tokens. Example: " fr en" without fr becomes "en", because the empty first token adds
		// nothing. Then the titles in frames, covers and legends, and every per-language list of
		// top-level parts, lose that language.
		string[] langs = lang.Split(' ');
		lang = string.Empty;

		// create new list without the lang to remove
		for(int i=0; i < langs.Length; i++)
		{
			if(langs[i] != name)
			{
				if(lang.Length > 0) { lang += " "; };
				lang += langs[i];
			}
		}
		
		// remove from frames
		foreach(Frame frame in this.frames)
		{	
			if(frame.hasLang(name))
			{
				frame.removeTitleLang(name);
			}
		}
		
		// ... in cover
		foreach(Frame frame in this.coverFrames)
		{	
			if(frame.hasLang(name))
			{
				frame.removeTitleLang(name);
			}
		}
		
		// ... in legend
		foreach(Legend legend in this.legends)
		{
			legend.removeTitleLang(name);
			foreach(Legend.Part lPart in legend.parts)
			{					
				if(lPart.hasLang(name))
				{
					lPart.removeTitleLang(name);
					lPart.removePopupTitleLang(name);
					lPart.removeDescriptionLang(name);
					lPart.removeImageLang(name);
					lPart.removeReferenceLang(name);
					lPart.removeHLinkLang(name);
				}
			}
		}
	}

	private void setLegendPartTitle(Legend.Part part)
	{
		// Seeds the part for each current language, using the last '_' segment of entitle as the
		// default title and empty strings for the rest. It appends, so the part should not already
		// hold those languages.
		string title;
		string[] titles = part.entitle.Split('_');
		if(titles.Length > 0)
			title = titles[titles.Length-1];
		else
			title = string.Empty;

		foreach(string l in this.getListLang())
		{
			part.addTitle(l, title);
			part.addPopupTitle(l, string.Empty);
			part.addDescription(l, string.Empty);
			part.addImage(l, string.Empty);
            part.addReference(l, string.Empty);
            part.addHLink(l, string.Empty);
		}
	}
	
	/// <summary>
	/// Adds a legend part for the given game object.
	/// </summary>
	/// <param name='gObj'>the game object to add in the legend</param> 
	private void addLegendPart(GameObject gObj, Legend legend, bool recursive)
	{
		// Game objects with a Light component or the Pivot tag get no part; any other object
		// becomes a part named after it.
		if(!gObj.GetComponent<Light>() && gObj.tag != "Pivot") // legend parts are not lights or pivot
		{
			Legend.Part part = legend.addPart(gObj.name);
			setLegendPartTitle(part);
		}
	}
	
	public Legend addLegend(GameObject gObj)
	{
		// Names the legend after the game object and uses that name as its title in each language;
		// parts are added separately.
		Legend legend = new Legend(gObj.name);

		foreach(string l in this.getListLang())
		{
			legend.addTitle(l, gObj.name);
		}
		
		this.legends.Add(legend);

		return legend;
	}

	public void removeLegend(string name)
	{
		// Removes every legend with the given name, collecting them first for the same reason as
		// removeContent.
		List<Legend> removeList = new List<Legend>();
		
		foreach(Legend legend in this.legends)
		{
			if(legend.name == name)
			{
				removeList.Add(legend);
			}
		}
		
		if(removeList.Count > 0)
		{
			foreach(Legend legend in removeList)
			{
				this.legends.Remove(legend);
			}
			
			removeList.Clear();
		}
	}

	public Legend getLegend(string name)
	{
		foreach(Legend l in this.legends)
		{
			if(l.name == name)
				return l;
		}
		
		return null;
	}
	
	public int frameTypeCount(Frame.Type type)
	{
		int count = 0;
		
		foreach(Frame f in this.frames)
		{
			if(f.type == type)
				count++;
		}
		
		return count;
	}

	public static int byName(Frame f1, Frame f2)
	{
		// Orders frames by name using string.CompareTo, which compares by the current culture's
		// rules.
		return f1.name.CompareTo(f2.name);
	}

	public void orderFramesByName()
	{
		// Reorders frames in place by name. Lookups go by id, so getFrame results are unaffected.
		this.frames.Sort(byName);
	}

	public void display()
	{
	}
};
