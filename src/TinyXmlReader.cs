/* XmlTextReader doesn't handle custom xmlns attribute. */

using System;
using UnityEngine;

public class TinyXmlReader  
{
	private int idx;
	private string xmlString = string.Empty;
	public bool isOpeningTag;
	public string tagName = string.Empty;
	public string content = string.Empty;
	
	public TinyXmlReader (string newXmlString) 
	{
		xmlString = newXmlString;
	}
	
	private int IndexOf (char _c, int _i)
	{
		for (int i = _i; i < xmlString.Length; i++) {
			if (xmlString[i] == _c) return i;
		}
		return -1;
	}

	public bool Read ()
	{
		// Once idx is -1 it stays -1, so every later call returns false.
		if (idx > -1) idx = xmlString.IndexOf ("<", idx);
		if (idx == -1) return false;

		idx++;
		// A comment is skipped whole, so tags inside it are not read.
		if (string.CompareOrdinal (xmlString, idx, "!--", 0, 3) == 0) {
			idx = xmlString.IndexOf ("-->", idx);
			return Read ();
		}
		int iClose = IndexOf ('>', idx);
		int iSpace = IndexOf (' ', idx);
		// The tag name ends at the first space or '>', whichever comes first. Attributes are
		// skipped.
		if ((iSpace == -1) || (iClose < iSpace)) iSpace = iClose;
		if (iClose == -1) return false;

		tagName = xmlString.Substring (idx, iSpace-idx);
		// The next Read starts after this tag, so nested tags are visited in turn.
		idx = iClose;
		// A declaration has no content or closing tag, so the next tag is read instead.
		if (tagName.StartsWith ("?") || tagName.StartsWith ("!")) return Read ();
		if (tagName.StartsWith ("/")) {
			isOpeningTag = false;
			tagName = tagName.Remove (0, 1);
		} else {
			isOpeningTag = true;
			tagName = tagName.TrimEnd ('/');
		}
		
		if (isOpeningTag) {
			int iEndTag = (xmlString[idx-1] == '/') ? idx+1 : xmlString.IndexOf ("</"+tagName+">", idx);
			// A close tag with a space before '>' is found by its name alone.
			if (iEndTag == -1) iEndTag = xmlString.IndexOf ("</"+tagName, idx);
			if (iEndTag == -1) return false;
			// Content is everything up to the matching close tag, nested markup included, and
			// empty for a self-closing tag. For closing tags the previous content is kept.
			content = xmlString.Substring (idx+1, iEndTag-idx-1);
			content = content.Trim ();
		}

		return true;
	}
	
	public bool Read (string endingTag)
	{
		bool bRead;
		bRead = this.Read();
		// Returns false on the closing tag of endingTag, so a caller can loop through one element.
		if (this.tagName == endingTag) {
			if (this.isOpeningTag==false) {
				bRead = false;
			}
		}
		return bRead;
	}
}
