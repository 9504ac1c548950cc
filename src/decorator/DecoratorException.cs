/*
 * Thrown while building a decorator. It always carries TattvaErrCode.DecoratorError plus a code
 * saying whether D was not an interface or whether the hooks type had no usable PreCall or
 * PostCall method.
 */
using tattva2;

namespace tattva2.decorator {
    public enum DecoratorErrorCode {
        Unknown,
        NotAnInterface,
        NoPreOrPostMethod
    }

    public class DecoratorException : TattvaException {
        private DecoratorErrorCode mErrorCode = DecoratorErrorCode.Unknown;

        public DecoratorException(DecoratorErrorCode pDecoErrorCode) : base(TattvaErrCode.DecoratorError) {
            mErrorCode = pDecoErrorCode;
        }
    }
}
