using System.IO;
using Xunit;

public class SaveSystemTests : GameTest
{
    [Fact]
    public void J14_a_value_survives_a_new_save_system_on_the_same_file()
    {
        new SaveSystem("settings").SetValue("volume", 7);

        Assert.Equal(7, new SaveSystem("settings").GetValue<int>("volume"));
    }
}
