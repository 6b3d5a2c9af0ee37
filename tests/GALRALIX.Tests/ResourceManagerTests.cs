using System;
using Xunit;

namespace GALRALIX.Tests
{
	public class ResourceManagerTests
	{
		[Fact]
		public void MissingKeyGivesEmptyString()
		{
			ResourceManager.Initialize(Language.EN, ServiceEnum.Device);
			Assert.Equal("", ResourceManager.Instance.GetString("No.Such.Key"));
		}
	}
}
