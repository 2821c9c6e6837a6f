/// <summary>
/// The services an account can be signed in or created with. GC is the maker's own account; the others
/// are platform services. GameCenter, GooglePlayGameServices and None are other names of GAME_CENTER,
/// GOOGLE and INVALID (declared first, so that they are the names a value prints as).
/// </summary>
public enum AccountServiceType
{
	/// <summary>No service; logging out with it logs out the account itself.</summary>
	None = 0,
	/// <summary>Same as None.</summary>
	INVALID = None,
	/// <summary>The maker's own account, bound to this device.</summary>
	GC = 1,
	/// <summary>Apple's Game Center.</summary>
	GameCenter = 2,
	/// <summary>Same as GameCenter.</summary>
	GAME_CENTER = GameCenter,
	/// <summary>Google Play Games.</summary>
	GooglePlayGameServices = 3,
	/// <summary>Same as GooglePlayGameServices.</summary>
	GOOGLE = GooglePlayGameServices,
	/// <summary>Sign in with Apple.</summary>
	APPLE = 4
}
