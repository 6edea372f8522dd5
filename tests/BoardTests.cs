using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
    [Fact]
    public void ModelLoadsALayoutAndFindsAListedWord()
    {
        using (new Game())
        {
            var model = new GameObject("Model").AddComponent<DotBoardModel>();
            model.LoadLayout("CAT,DOG\r\nDXG\r\nCAT\r\nOXX");
            Assert.Equal("DXG\nCAT\nOXX\n", model.ToString());
            Assert.True(model.CanFindOne(new List<string>()));
            Assert.Equal("CAT", model.GetFoundWord());
            Assert.False(model.CanFindOne(new List<string> { "CAT" }));
        }
    }
}
