/// <summary>
/// A set of CellAttribute flags, one bit per attribute value.
/// </summary>
public class CellAttributes
{
	private int _flags;

	public CellAttributes() { }

	public CellAttributes(CellAttributes other)
	{
		_flags = other._flags;
	}

	public void AddAttr(CellAttribute attr)
	{
		_flags |= 1 << (int)attr;
	}

	public void AddAttr(CellAttributes other)
	{
		_flags |= other._flags;
	}

	public void RemAttr(CellAttribute attr)
	{
		_flags &= ~(1 << (int)attr);
	}

	public bool ContainsAttr(CellAttribute attr)
	{
		return (_flags & (1 << (int)attr)) != 0;
	}

	public void Reset()
	{
		_flags = 0;
	}
}
