sealed class ThreadAlreadySetException : Descriptor {
    #region Constructors 
    internal ThreadAlreadySetException()
        : base("Invalid C# format!")
    {
    }

    #endregion

}
