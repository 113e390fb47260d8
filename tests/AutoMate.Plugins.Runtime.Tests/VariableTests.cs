/*
 * Tests the variable, array, dataset and structure calls an activity runtime makes on the engine,
 * each run as the do activity's body through PluginTest.Do. Values are set on the TaskEngine
 * before a step and read back afterwards from its Variables, Arrays, Datasets and Structures.
 * Failures are checked through the engine's ErrorText, or through the Code and step result that
 * Execute returns.
 */
using System.Collections.Generic;
using AutoMate.Plugins.Types;
using Interop.AM10ActionPluginTemplate;
using Xunit;

namespace AutoMate.Plugins.Runtime.Tests
{
  public class VariableTests : PluginTest
  {
    [Fact]
    public void VariablesAndExpressionsReachTheEngine()
    {
      Engine.Variables["x"] = "7";
      object[] read = null;

      StepResult result = Do((rt, args) =>
      {
        rt.CreateVariable("made", string.Empty, 5, VariableType.Number, VariableOptions.RetainValue, false);
        // EvaluateFormat puts x into the format, giving %x%+%made%, which evaluates to the text
        // 7+5 once made holds 5.
        rt.UpdateVariable("sum", rt.EvaluateFormat("%{0}%+%made%", "x"));
        rt.CreateArray("list", string.Empty, 2, 3, 0, VariableType.Text, VariableOptions.None);
        // Created as 2 by 3 with a third dimension of 0, then resized so the first becomes 4, the
        // array is expected to record {4, 3, 0}.
        rt.ResizeArray("list", 4);
        // EvaluateIfExpression of %x%, which holds 7, is expected to be false, and GetVariable is
        // expected to return the name held in VAR, which is x, not its value.
        read = new object[] { rt.Evaluate("%x%!"), rt.GetAutoMateVariableValue("%made%"), rt.EvaluateIfExpression("%x%"), rt.VariableExists("sum"), rt.GetVariable(args.Parameters, "VAR", true) };
      }, "VAR=\"x\"");

      Assert.Equal(StepResult.kNormalStep, result);
      Assert.Equal(new object[] { "7!", "5", false, true, "x" }, read);
      Assert.Equal("5", Engine.Variables["made"]);
      Assert.Equal("7+5", Engine.Variables["sum"]);
      Assert.Equal(new[] { 4, 3, 0 }, Engine.Arrays["list"]);
    }

    [Fact]
    public void GetVariableChecksTheParameter()
    {
      string read = "";
      Do((rt, args) => read = rt.GetVariable(args.Parameters, "VAR", false));
      // With no VAR parameter and required false, GetVariable is expected to give null rather than
      // an error.
      Assert.Null(read);

      // A VAR holding only a space counts as missing when the parameter is required.
      Do((rt, args) => rt.GetVariable(args.Parameters, "VAR", true), "VAR=\" \"");
      Assert.Equal(new MissingRequiredParameterException("VAR").Message, Engine.ErrorText);

      Do((rt, args) => rt.GetVariable(args.Parameters, "VAR", false), "VAR=\"none\"");
      Assert.Equal(new VariableNotFoundException("none").Message, Engine.ErrorText);
    }

    [Fact]
    public void RefusedUpdatesAndEngineErrorsFailTheStep()
    {
      // The refused update is expected to fail the step and to return the
      // VariableUpdateException's Code through Execute's out code.
      Assert.Equal(StepResult.Failed, Do((rt, args) => rt.UpdateVariable("v", "%none%", false, false, true)));
      Assert.Equal(new VariableUpdateException("v").Code, Code);

      Engine.Variables["v"] = "1";
      // Creating v while it already exists is expected to fail the step, leave its value as 1 and
      // make no ThrowError call.
      Assert.Equal(StepResult.Failed, Do((rt, args) => rt.CreateVariable("v", string.Empty, 2, VariableType.Text, VariableOptions.None, false)));
      Assert.Equal("1", Engine.Variables["v"]);
      Assert.DoesNotContain(Engine.Calls, c => c.StartsWith("ThrowError"));
    }

    [Fact]
    public void CreateDatasetHandsTheEngineColumnsAndCells()
    {
      DataSet set = new DataSet();
      set.Columns.Add(new DataSet.Column { Header = "A" });
      set.Columns.Add(new DataSet.Column { Header = "B" });
      foreach (object[] cells in new[] { new object[] { 1, null }, new object[] { 3, 4 } })
      {
        DataSet.Row row = new DataSet.Row();
        row.Cells.AddRange(cells);
        set.Rows.Add(row);
      }

      Assert.Equal(StepResult.kNormalStep, Do((rt, args) => rt.CreateDataset("ds", set)));
      Assert.Equal(new[] { "A", "B" }, Engine.Datasets["ds"].Item1);
      // Cells are expected as text laid out column by column: column A holds "1" and "3", and in
      // column B the null cell becomes "".
      Assert.Equal(new[,] { { "1", "3" }, { "", "4" } }, Engine.Datasets["ds"].Item2);
    }

    [Theory]
    [InlineData("A,", false, "a field is not valid.")]
    [InlineData("A,a", false, "the columns are not declared correctly.")]
    [InlineData("A", true, "The dataset name 'ds' is already in use.")]
    public void EachDatasetErrorOfTheEngineHasItsException(string headers, bool nameInUse, string message)
    {
      DataSet set = new DataSet();
      foreach (string header in headers.Split(','))
        set.Columns.Add(new DataSet.Column { Header = header });
      if (nameInUse) Engine.Datasets["ds"] = null;

      Do((rt, args) => rt.CreateDataset("ds", set));

      Assert.EndsWith(message, Engine.ErrorText);
    }

    public class Line
    {
      public string Sku { get; set; }
    }

    public class Order
    {
      public int Id { get; set; }
      public string[] Tags { get; set; }
      public int[,] Grid { get; set; }
      public Line Main { get; set; }
      public Line[] Lines { get; set; }
    }

    [Fact]
    public void DeclareMembersDeclaresPrimitivesNestedTypesAndArrays()
    {
      Dictionary<string, string> dimensions = new Dictionary<string, string> { { "o.Tags", "(3)" }, { "o.Lines", "(2)" } };

      Do((rt, args) => rt.DeclareMembers("o", typeof(Order), 0, dimensions));

      // Tags takes its (3) from the dimensions, Grid gets (1,1) for its two ranks, and Main and
      // Lines, of class Line, become the separate structures o.Main and o.Lines.
      Assert.Equal("Id,Tags(3),Grid(1,1),", Engine.Structures["o"]);
      Assert.Equal("Sku,", Engine.Structures["o.Main"]);
      Assert.Equal("Sku,", Engine.Structures["o.Lines"]);
      // Lines is also made an array whose first dimension, 2, comes from its dimensions entry.
      Assert.Equal(new[] { 2, 0, 0 }, Engine.Arrays["o.Lines"]);
    }
  }
}
