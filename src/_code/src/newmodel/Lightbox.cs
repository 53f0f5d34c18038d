/*
 * Holds one open/closed flag for the model; it is false on construction and changes only through
 * isOpen.
 */
using UnityEngine;
using System.Xml.Serialization;

public partial class MyModel {
	
	public class Lightbox {
		#region properties
		
		private bool _isOpen;
		
		#endregion
		
		#region constructors
		
		public Lightbox () {
			_isOpen = false;
		}
		
		#endregion
		
		#region accessors
		
		public bool isOpen {
			get {return _isOpen;}
			set {_isOpen = value;}
		}
		#endregion
	}
}
