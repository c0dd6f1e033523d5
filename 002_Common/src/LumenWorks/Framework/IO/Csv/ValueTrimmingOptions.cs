using System;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>Indicates the trimming to do when parsing a value.</summary>
	[Flags]
	public enum ValueTrimmingOptions {
		/// <summary>Do not trim.</summary>
		None = 0,
		
		/// <summary>Trim unquoted values only.</summary>
		UnquotedOnly = 1 << 0,
		
		/// <summary>Trim quoted values only.</summary>
		QuotedOnly = 1 << 1,
		
		/// <summary>Trim both unquoted and quoted values.</summary>
		All = UnquotedOnly | QuotedOnly
	}
}
