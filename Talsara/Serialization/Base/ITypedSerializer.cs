/*
 * Lets extra types be handed to a serializer through a settable array.
 */
using System;
namespace Talsara.Serialization.Base
{
    public interface ITypedSerializer
    {
        Type[] AdditionalTypes { get; set; }
    }
}
