namespace ActiveModel
{
	public enum ModelValueType
	{
		Value,
		Model,
		Array
	}
}
