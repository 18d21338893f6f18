/*
 * Runs the equation solver on book variables held by a small provider. Conditions return a bool,
 * and assignments write the variable and return the computed value. Broken or mistyped input gives
 * false instead of throwing.
 */
using System.Collections.Generic;
using GarraVel.Equations;
using Stories;
using Xunit;

namespace Stories.Tests.Framework
{
	public class EquationSolverTests
	{
		/// <summary>Book variables found by name as the traverser finds them: the last dotted part, spaces removed.</summary>
		class Variables : IVariableProvider
		{
			public readonly Dictionary<string, ArticyVariable> all = new Dictionary<string, ArticyVariable>();

			public Variables Add(string name, string type, string value)
			{
				all[name] = new ArticyVariable(new Dictionary<string, string> { { "Variable", name }, { "Type", type }, { "Value", value } });
				return this;
			}

			public IVariable GetVariable(string name)
			{
				string[] parts = name.Split('.');
				ArticyVariable variable;
				// The name is split on dots and spaces are removed, so "Book.Trust" finds Trust,
				// and a name with no dot is used whole.
				return all.TryGetValue(parts[parts.Length - 1].Replace(" ", string.Empty), out variable) ? variable : null;
			}
		}

		readonly Variables variables = new Variables().Add("Trust", "Integer", "3").Add("Met", "Boolean", "True").Add("Lied", "Boolean", "False");
		readonly EquationSolver solver;

		public EquationSolverTests()
		{
			solver = new EquationSolver(variables);
		}

		[Fact]
		public void ConditionsReadAndAssignmentsWriteBookVariables()
		{
			Assert.True(solver.ValidateCondition("Book.Trust >= 3 && Book.Met"));

			// Trust becomes 3 + 2 * 2 = 7, so two lines later Lied is set to 7 > 6, which is true.
			solver.CalculateEquation("Book.Trust += 2 * 2");
			solver.CalculateEquation("Book.Met=false");
			solver.CalculateEquation("Book.Lied = Book.Trust > 6");

			Assert.Equal(7, variables.all["Trust"].intValue);
			Assert.False(variables.all["Met"].boolValue);
			Assert.True(variables.all["Lied"].boolValue);
			Assert.True(solver.ValidateCondition("!Book.Met"));
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so false || (true &amp;&amp; false) is false. ! binds
		/// tighter than ==, so (!Met) == Lied is false == false, which is true. Subtraction groups
		/// to the left: (10 - 4) - 3 = 3. Division is on integers: 7 / 2 = 3. An empty condition
		/// holds.
		/// </summary>
		[Theory]
		[InlineData("2 + 3 * 4 == 14", true)]
		[InlineData("(2 + 3) * 4 == 20", true)]
		[InlineData("10 - 4 - 3 == 3", true)]
		[InlineData("7 / 2 == 3", true)]
		[InlineData("Trust < 3 || Met && Lied", false)]
		[InlineData("Trust <= 3 && !Lied", true)]
		[InlineData("Met != Lied", true)]
		[InlineData("TRUE", true)]
		[InlineData("(Book.Met)", true)]
		[InlineData(" !Book.Met ", false)]
		[InlineData("!Lied && Met", true)]
		[InlineData("!Met == Lied", true)]
		[InlineData("", true)]
		public void OperatorsFollowTheirPrecedence(string condition, bool expected)
		{
			Assert.Equal(expected, solver.ValidateCondition(condition));
		}

		[Theory]
		[InlineData("Ghost == 1")]
		[InlineData("Met == Trust")]
		[InlineData("== 3")]
		[InlineData("3 3 ==  ==")]
		[InlineData("Ghost")]
		[InlineData("!Ghost")]
		public void UnknownVariablesMismatchedTypesAndBrokenExpressionsFail(string condition)
		{
			// Unknown names, an int compared with a bool and broken syntax all give false.
			Assert.False(solver.ValidateCondition(condition));
		}

		[Fact]
		public void AssignmentWithSpacesAroundTheOperatorWritesALiteral()
		{
			solver.CalculateEquation("Book.Lied = true");
			Assert.True(variables.all["Lied"].boolValue);
		}

		[Fact]
		public void AssigningAnUnknownVariableOnlyReturnsTheValue()
		{
			// Ghost is unknown, so the value 5 is returned as text and Trust keeps its 3.
			Assert.Equal("5", solver.CalculateEquation("Ghost = 2 + 3"));
			Assert.Equal(3, variables.all["Trust"].intValue);
		}
	}
}
