// Stand-in for the GoogleSheetsToUnity package (namespace GoogleSheetsToUnity); only what the game calls: a block of
// sheet rows to upload.
using System.Collections.Generic;

namespace GoogleSheetsToUnity
{
	public class ValueRange
	{
		public List<List<string>> values;
		public ValueRange(List<List<string>> data) { values = data; }
	}
}
