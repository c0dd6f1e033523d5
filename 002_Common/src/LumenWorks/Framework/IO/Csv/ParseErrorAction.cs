namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>Indicates which action to undertake after an error occurred.</summary>
	public enum ParseErrorAction {
		/// <summary>Indicates that a <see cref="ParseError"/> should be raised.</summary>
		RaiseEvent = 0,
		
		/// <summary>Indicates that the parser should advance to the next line.</summary>
		AdvanceToNextLine,
		
		/// <summary>Indicates that the parser should stop and throw the error as a <see cref="MalformedCsvException"/> exception.</summary>
		ThrowException
	}
}
