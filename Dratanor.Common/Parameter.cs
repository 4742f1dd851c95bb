/*
 * Holds one named command argument: its value, a type name, a direction string and an identity
 * flag; Criteria builds these and keeps them in its parameter list.
 */
using System;

namespace Dratanor.Common
{
	/// <summary>
	/// Summary description for Parameter.
	/// </summary>
	[Serializable()]
	public class Parameter
	{
		public Parameter()
		{
		}

		public Parameter(string name, Object value)
		{
			_name = name;
			_dataValue = value;
			// Direction defaults to "INPUT", matching Criteria's two-argument AddParameter.
			_direction = "INPUT";
		}

		public Parameter(string name, string parameterType, Object dataValue, string direction)
		{
			_name = name;
			_parameterType = parameterType;
			_dataValue = dataValue;
			// ToUpper turns "output" into "OUTPUT", and a null direction throws here; the
			// Direction setter keeps the value unchanged.
			_direction = direction.ToUpper();
		}

		private string _name;
		private string _parameterType;
		private Object _dataValue;
		private string _direction;
		private bool _isIdentity;
		public bool IsIdentity
		{
			get { return _isIdentity; }
			set
			{
				_isIdentity = value;
			}
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
			}
		}

		public string ParameterType
		{
			get { return _parameterType; }
			set
			{
				_parameterType = value;
			}
		}

		public Object DataValue
		{
			get { return _dataValue; }
			set
			{
				_dataValue = value;
			}
		}

		public string Direction
		{
			get { return _direction; }
			set
			{
				_direction = value;
			}
		}
	}
}
