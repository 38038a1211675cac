/// <summary>
/// A producer district of the settlement as its mediator drives it: after a harvest it shows the
/// resource gained and the harvest effect.
/// </summary>
public interface IProducerMediatedUi
{
	void ShowResourceGain(int resource);

	void ShowHarvestEffect();
}
