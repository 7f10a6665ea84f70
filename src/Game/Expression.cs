using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// An arithmetic formula set in data: numbers, named arguments (case-sensitive, e.g. L, l, PF), + - * /,
/// ^ (power, right-associative), unary minus, parentheses and the function min.
/// Arguments not given evaluate to 0; an empty formula evaluates to 0.
/// </summary>
[Serializable]
public class Expression
{
	[SerializeField]
	string expression = string.Empty;

	[Serializable]
	public struct Arg
	{
		public string Name;
		public double Value;

		public Arg(string name, double value)
		{
			Name = name;
			Value = value;
		}
	}

	public Expression() { }

	public Expression(string _expression)
	{
		expression = _expression;
	}

	public double Evaluate(params Arg[] args)
	{
		if (string.IsNullOrWhiteSpace(expression)) return 0;
		return new Parser { s = expression, args = args }.Run();
	}

	public int EvaluateToInt(params Arg[] args)
	{
		return (int)Math.Round(Evaluate(args));
	}

	public override string ToString()
	{
		return expression;
	}

	class Parser
	{
		public string s;
		public Arg[] args;
		int i;

		public double Run()
		{
			double v = Sum();
			Skip();
			if (i < s.Length) throw new FormatException("Unexpected '" + s[i] + "' in expression: " + s);
			return v;
		}

		void Skip()
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		bool Eat(char c)
		{
			Skip();
			if (i < s.Length && s[i] == c)
			{
				i++;
				return true;
			}
			return false;
		}

		double Sum()
		{
			double v = Product();
			while (true)
			{
				if (Eat('+')) v += Product();
				else if (Eat('-')) v -= Product();
				else return v;
			}
		}

		double Product()
		{
			double v = Unary();
			while (true)
			{
				if (Eat('*')) v *= Unary();
				else if (Eat('/')) v /= Unary();
				else return v;
			}
		}

		double Unary()
		{
			if (Eat('-')) return -Unary();
			double b = Primary();
			return Eat('^') ? Math.Pow(b, Unary()) : b;
		}

		double Primary()
		{
			Skip();
			if (Eat('('))
			{
				double v = Sum();
				Eat(')');
				return v;
			}
			int start = i;
			if (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'))
			{
				while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
				return double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
			string name = s.Substring(start, i - start);
			if (name.Length == 0) throw new FormatException("Bad expression: " + s);
			if (Eat('('))
			{
				if (name != "min") throw new FormatException("Unknown function " + name);
				double a = Sum();
				while (Eat(','))
					a = Math.Min(a, Sum());
				Eat(')');
				return a;
			}
			if (args != null)
				foreach (var arg in args)
					if (arg.Name == name) return arg.Value;
			return 0;
		}
	}
}

/// <summary>
/// Documents an argument of an Expression field (its name, default and meaning).
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ExpressionArgumentAttribute : Attribute
{
	public ExpressionArgumentAttribute(string name, double _default, string description)
	{
	}
}

/// <summary>
/// Marks an int field as the id of an entry of the given database.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class IdAttribute : Attribute
{
	public IdAttribute(Type database)
	{
	}
}
