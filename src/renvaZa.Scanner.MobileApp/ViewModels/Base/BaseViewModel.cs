/*
 * Base view model that exposes an observable busy flag and lets subclasses raise change
 * notifications by member name.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;

using renvaZa.Scanner.MobileApp.Utilities;

namespace renvaZa.Scanner.MobileApp.ViewModels;

public partial class BaseViewModel<T> : ObservableObject
{
	[ObservableProperty]
	private bool _isWorking;

	/// <summary>
	/// CallerMemberName fills propertyName with the caller's name, so CustomSet() inside a property
	/// raises PropertyChanged for that property.
	/// </summary>
	public void CustomSet([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
	{
		OnPropertyChanged(propertyName);
	}
}
