/*
 * Plain data holder that pairs a project's title with its path.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace nVe.ViewModel;

public class Project
{
	public string Title { get; set; }
	public string Path { get; set; }
}
