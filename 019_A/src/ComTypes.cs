namespace A
{
	// COM types of the device interop that this assembly's files only cast to, hold in a field or
	// make arrays of; none of their members is called here.

	public interface LZD
	{
	}

	public interface MZD
	{
	}

	public interface JAE
	{
	}

	public interface QAE
	{
	}

	public interface SAE
	{
	}

	public interface VAE
	{
	}

	public interface YAE
	{
	}

	public interface ZAE
	{
	}
}
