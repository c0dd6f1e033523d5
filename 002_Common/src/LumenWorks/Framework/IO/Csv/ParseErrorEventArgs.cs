using System;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>
	/// Provides data for a parse error event.
	/// </summary>
	public class ParseErrorEventArgs : EventArgs {
		/// <summary>
		/// Initializes a new instance of the <see cref="ParseErrorEventArgs"/> class.
		/// </summary>
		public ParseErrorEventArgs(MalformedCsvException error, ParseErrorAction defaultAction) {
			// defaultAction is what the parser does if the handler leaves Action unchanged.
			_error = error;
			_action = defaultAction;
		}

		/// <summary>Gets the malformed CSV error that occurs.</summary>
		/// <remarks>
		/// This can be useful if you want to log the error but don't want to stop the parser.
		/// In such case, you would just have to log the column <see cref="MalformedCsvException.CurrentPosition">position</see>,
		/// line <see cref="MalformedCsvException.LineNumber">number</see> and <see cref="MalformedCsvException.Message">message</see>.
		/// </remarks>
		/// <value>The CSV error.</value>
		public MalformedCsvException Error {
			get { return _error; }
		}

		/// <summary>Gets or sets the action expected to be taken by the parser.</summary>
		/// <value>The action.</value>
		public ParseErrorAction Action {
			get { return _action; }
			set { _action = value; }
		}

		private MalformedCsvException _error;
		private ParseErrorAction _action;
	}
}
