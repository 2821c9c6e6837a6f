/// <summary>
/// An A/B variable of type T. Its value is, first found: the value a unit test set, the value of an
/// override file (ABVariableFileOverrides), the value the dashboard served (ABTestManager), the default.
/// A forced or served value that does not convert to T is passed over.
/// </summary>
public abstract class ABVariable<T> : ABVariableBase
{
	/// <summary>
	/// The value from the defaults table.
	/// </summary>
	private readonly T m_default_value;

	/// <summary>
	/// The value a unit test forces, used while m_has_unit_test_value is set.
	/// </summary>
	private T m_unit_test_value;

	/// <summary>
	/// True while a unit test forces the value.
	/// </summary>
	private bool m_has_unit_test_value;

	/// <summary>
	/// A variable of that Leanplum name and default.
	/// </summary>
	protected ABVariable(string leanplum_name, T default_value) : base(leanplum_name)
	{
		m_default_value = default_value;
	}

	/// <summary>
	/// The default value, from the defaults table.
	/// </summary>
	public T DefaultValue
	{
		get { return m_default_value; }
	}

	/// <summary>
	/// The value in use.
	/// </summary>
	public T Value
	{
		get
		{
			if (m_has_unit_test_value)
			{
				return m_unit_test_value;
			}
			T value;
			if (try_convert(FileOverrideValue, out value))
			{
				return value;
			}
			if (try_convert(RawValue, out value))
			{
				return value;
			}
			return m_default_value;
		}
	}

	/// <summary>
	/// True while a unit test value or an override file forces the value.
	/// </summary>
	public override bool OverrideEnabled
	{
		get
		{
			T value;
			return m_has_unit_test_value || try_convert(FileOverrideValue, out value);
		}
	}

	/// <summary>
	/// The value in use, boxed.
	/// </summary>
	internal override object ValueObject
	{
		get { return Value; }
	}

	/// <summary>
	/// Forces the value for a unit test until clear_UnitTestValue.
	/// </summary>
	public void set_UnitTestValue(T value)
	{
		m_unit_test_value = value;
		m_has_unit_test_value = true;
	}

	/// <summary>
	/// Ends the value forced by set_UnitTestValue.
	/// </summary>
	public void clear_UnitTestValue()
	{
		m_unit_test_value = default(T);
		m_has_unit_test_value = false;
	}

	/// <summary>
	/// Turns a served or forced value into T; false for null or a value that does not convert.
	/// </summary>
	protected abstract bool try_convert(object raw, out T value);
}
