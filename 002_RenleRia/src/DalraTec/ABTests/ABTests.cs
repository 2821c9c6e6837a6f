// The maker's (DalraTec) A/B test namespace. UserFeedback.cs imports it and uses nothing from it at present (the
// A/B classes it uses, ABVariables and ABTestManager, are global); this declaration makes the namespace exist.
namespace DalraTec.ABTests
{
}
