namespace bellafen.MaintenancePanel {
	/// <summary>
	/// A setting of the maintenance panel, loaded from and saved to its ini text and applied.
	/// </summary>
	public interface IOption {
		string Name { get; }
		string Category { get; set; }
		string Parameter { get; set; }
		bool TakesParameter { get; }
		void Load(string input);
		string Save();
		void Apply();
	}

	/// <summary>
	/// An option holding a value of type T.
	/// </summary>
	public interface IOption<T> : IOption {
		T Value { get; set; }
		T Parse(string input);
		string Save(T input);
	}
}
