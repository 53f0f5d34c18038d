/// <summary>
/// Returns 0, 1, 2 and so on from one shared static counter.
/// </summary>
public class IdGenerator
{
	public	IdGenerator()
	{
	}
	
	static int	_id = 0;
	
	public static int	gen()
	{
		return _id++;
	}
}
