using Xunit;

namespace UnsubscribeInfoLib.Tests
{
    public class IsGoodIdTests
    {
        [Fact]
        public void AcceptsIdWhoseSuffixIsTheSumOfItsFirstSixDigits()
        {
            Assert.True(new Unsubscribe().IsGoodId("12345621"));
        }

        [Theory]
        [InlineData("123456")]       // too short: six characters or fewer
        [InlineData("12345a21")]     // not numeric
        [InlineData("1234562")]      // suffix 2 is not the sum 21
        [InlineData("12345621000")]  // too long to parse as an Int32
        public void RejectsBadIds(string strId)
        {
            Assert.False(new Unsubscribe().IsGoodId(strId));
        }
    }
}
