/*
 * Declares a four-valued enumeration whose members take the values zero to three.
 */
namespace TriviaRetriever
{
	public enum APPDIR { EB, TLB, TB4, TS };
}
