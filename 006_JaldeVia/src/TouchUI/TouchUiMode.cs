namespace JaldeVia.TouchUI
{
	internal enum TouchUiMode
	{
		/// <summary>
		/// The int values are cast from ints in IsTouchUIEnabled, so existing numbers must not be
		/// changed.
		/// </summary>
		TouchUiOff = 0,				// Off; means Off !
		TouchUiOnOskAutomatic = 1,
		TouchUiOnOskOn = 2,
	}
}
