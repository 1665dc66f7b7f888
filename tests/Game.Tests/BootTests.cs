/*
 * Checks start-up: play begins in build scene 0, and after 60 frames scene 1 is active and no
 * LoadingManager remains.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BootTests : TestWorld
	{
		[Fact]
		public void LoadingManagerLoadsTheMenuOnceTheCloudAndBootLoaderAreReady()
		{
			Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
			Engine.RunFrames(60);
			Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
			Assert.Null(Object.FindObjectOfType<LoadingManager>());
		}
	}
}
