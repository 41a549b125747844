/*
 * Receives log text, written either with or without a line ending.
 */
namespace Kml.Utilities.LogListeners
{
	public interface IKmlLogListener
	{
		void Write(string text);

		void WriteLine(string text);		
	}
}
