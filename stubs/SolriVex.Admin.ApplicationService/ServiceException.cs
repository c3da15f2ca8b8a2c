// Stand-in for the SolriVex Admin Service's exception (see Versions.cs). Not the maker's code.
using System;
using System.Runtime.Serialization;

namespace SolriVex.Admin.ApplicationService.Exception;

[Serializable]
public class ServiceException : System.Exception
{
    public ServiceException(string message) : base(message)
    {
    }

    protected ServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
