/// <summary>
/// Carries the points to add, their type name and the card involved.
/// </summary>
public class AddPointsEventArgs {
	public float points_to_add;
	public string points_type;
	public Card selected_card;
}
