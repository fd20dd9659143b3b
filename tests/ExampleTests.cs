/*
 * Runs the program's entry point with the fresh-start argument while the console is redirected,
 * then checks the printed run: the first level won with three stars, the saved stars of world 1,
 * the move on to level 2 and the final board list.
 */
using System.IO;
using System.Reflection;
using Xunit;

public class ExampleTests : Play
{
    [Fact]
    public void TheStartPlaysALevelThroughAndKeepsItsStars()
    {
        StringWriter output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            typeof(Scenes).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "--fresh" } });
        }
        finally
        {
            // Console.Out is restored in finally, so a throwing entry point cannot leave the
            // redirect in place for later tests.
            System.Console.SetOut(console);
        }

        string shown = output.ToString();
        Assert.Contains("== Level completed: 3 stars (scene 5 Level1)", shown);
        Assert.Contains("Saved stars of world 1: 3 0 -1", shown);
        Assert.Contains("== Level 2 (scene 6 Level2)", shown);
        Assert.EndsWith("Boards: 1:3* 2:0* 3:locked 4:locked 5:locked 6:locked 7:locked 8:locked 9:locked 10:locked" + System.Environment.NewLine, shown);
    }
}
