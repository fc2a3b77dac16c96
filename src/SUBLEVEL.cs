/*
 * Declares the four subscriber levels that User.SubscriberLevel maps package numbers onto.
 */
namespace TriviaRetriever
{
	public enum SUBLEVEL { BRZ, SLV, GLD, DIMD };
}
