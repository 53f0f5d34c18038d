/*
 * Holds one ImageCoverFlow reference for the model; it starts as null and changes only through the
 * coverFlow property.
 */
using UnityEngine;
using System.Xml.Serialization;

public partial class MyModel {
	
	public class CoverFlow {
		#region properties
		
		private ImageCoverFlow _imgCoverFlow;
		
		#endregion
		
		#region constructors
		
		public CoverFlow () {
			_imgCoverFlow = null;
		}
		
		#endregion
		
		#region accessors
		
		public ImageCoverFlow coverFlow {
			get {return _imgCoverFlow;}
			set {_imgCoverFlow = value;}
		}
		
		#endregion
	}
}
