/*
 * Bundles what is needed to run one data command: its name, its CommandType and an ordered list of
 * Parameter objects added through the AddParameter overloads.
 */
using System;
using System.Data;
using System.Collections;

namespace Dratanor.Common
{
	/// <summary>
	/// Summary description for Criteria.
	/// </summary>
	[Serializable()]
	public class Criteria
	{
		private string _commandName;
		private CommandType _commandType;
		private IList _parameters;

		public Criteria()
		{
			// The synchronized wrapper locks the list on each single Add, so several threads can
			// add parameters to one Criteria.
			_parameters = ArrayList.Synchronized(new ArrayList());
		}

		public void AddParameter(Parameter param)
		{
			_parameters.Add(param);
		}

		public void AddParameter(string name, Object value)
		{
			Parameter param1 = new Parameter();
			param1.Name = name;
			param1.DataValue = value;
			param1.Direction = "INPUT";
			_parameters.Add(param1);
		}

		/// <summary>
		/// Direction is stored exactly as passed, while Parameter's four-argument constructor
		/// upper-cases it.
		/// </summary>
		public void AddParameter(string name, Object value, string direction)
		{
			Parameter param1 = new Parameter();
			param1.Name = name;
			param1.DataValue = value;
			param1.Direction = direction;
			_parameters.Add(param1);
		}

		public string CommandName
		{
			get { return _commandName; }
			set
			{
				_commandName = value;
			}
		}
		public CommandType CommandType
		{
			get { return _commandType; }
			set
			{
				_commandType = value;
			}
		}
		public IList Parameters
		{
			// Returns the live list rather than a copy, so callers can add or remove entries
			// directly.
			get { return _parameters; }
		}
	}
}
