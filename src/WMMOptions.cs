public class WMMOptions {
	public static WMMOptions GameOptions = new WMMOptions();

	// The highest number of extra spawns each nearby building adds to a group.
	public int CityZombieMultiplier = 3;
}
