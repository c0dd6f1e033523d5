/// <summary>
/// Target groups an effect can apply to.
/// </summary>
public enum Scope
{
	Self,
	Team,
	Prey,
	All,
	Host,	// the skill's own actor
	Master	// the prey
}
