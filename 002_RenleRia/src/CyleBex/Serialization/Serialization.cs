// The maker's serialization namespace. The sweepstakes claim dialogs import it (DialogSweepstakesClaimedPrize,
// DialogSweepstakesClaimedPrizeConfirmation) but use none of its classes, so it is declared here without any.
namespace CyleBex.Serialization
{
}
