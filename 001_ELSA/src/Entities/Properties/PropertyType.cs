/*
 * Enumerates property kinds; members take default values from zero in declaration order, so
 * inserting one shifts every later value.
 */
namespace ELSA.Entities.Properties
{
	public enum PropertyType
	{
		Generic,
		Condition,
		CopyableText,
		Options,
		Date,
		Time,
		Phone,
		Email,
		Url,
		Twitter,
		Address,
		Number,
		Decimal,
		Text,
		Button,
		MenuButton,
		SyncButton,
		FormattedGeneric,
		FormattedGenericDecimal,
        SimpleLabelText,
        ReadOnlyMenu,
		List,
		ListMulti,
		PageNavigator
	}
}
