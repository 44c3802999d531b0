// Stand-in for I2 Localization (Inter Illusion): the game imports namespace I2.Loc without using a type from it.
namespace I2.Loc
{
	public static class I2LocNamespace {}
}
