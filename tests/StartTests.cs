/*
 * The start level should load level 1 within 100 frames, leaving no DownloadObbExample behind.
 */
using UnityEngine;
using Xunit;

public class StartTests : Kit
{
	[Fact]
	public void TheStartLoadsTheMenuOnceTheMarbleLoads ()
	{
		Host.AddLevel(1, "Main Menu", () => new GameObject("Menu"));
		Level(() => Make<DownloadObbExample>("Start"), 0, "Start");
		Assert.True(Host.RunUntil(() => Application.loadedLevel == 1, 100));
		Assert.Null(Object.FindObjectOfType<DownloadObbExample>());
	}
}
