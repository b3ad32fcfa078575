/*
 * Holds the seven text fields that describe one reported error. Each property is an internal
 * get/set pass-through to its backing field with no validation, so any value, including null, is
 * stored as given.
 */
namespace ErrorReporting
{
    sealed class ErrorInfo
    {
        /// <summary>
        /// The error number is free text rather than a number; ErrorInfoBuilder fills it with the
        /// event ID plus a fixed suffix.
        /// </summary>
        string _ErrNumber;
        string _NameSpace;
        string _ClassName;
        string _MethodName;
        string _ErrSource;
        string _ErrDescription;
        string _ErrDetail;


        internal string ErrNumber
        {
            get { return _ErrNumber; }
            set { _ErrNumber = value; }
        }

        internal string NameSpace
        {
            get { return _NameSpace; }
            set { _NameSpace = value; }
        }

        internal string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        internal string MethodName
        {
            get { return _MethodName; }
            set { _MethodName = value; }
        }

        internal string ErrSource
        {
            get { return _ErrSource; }
            set { _ErrSource = value; }
        }

        internal string ErrDescription
        {
            get { return _ErrDescription; }
            set { _ErrDescription = value; }
        }

        internal string ErrDetail
        {
            get { return _ErrDetail; }
            set { _ErrDetail = value; }
        }

    }
}
