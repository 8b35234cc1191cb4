// Replaces the Result<TValue, TError> type of the maker's Dalrotia.Functional library: a value or an error.
using System;
using System.Threading.Tasks;

namespace Dalrotia.Functional
{
    /// <summary>Holds either a success value or an error, never both.</summary>
    public sealed class Result<TValue, TError>
    {
        private readonly TValue _value;
        private readonly TError _error;
        private readonly bool _isSuccess;

        private Result(TValue value, TError error, bool isSuccess)
        {
            _value = value;
            _error = error;
            _isSuccess = isSuccess;
        }

        public static Result<TValue, TError> Success(TValue value) => new Result<TValue, TError>(value, default, true);

        public static Result<TValue, TError> Error(TError error) => new Result<TValue, TError>(default, error, false);

        public static implicit operator Result<TValue, TError>(TValue value) => Success(value);

        public static implicit operator Result<TValue, TError>(TError error) => Error(error);

        public TResult Match<TResult>(Func<TValue, TResult> success, Func<TError, TResult> error) =>
            _isSuccess ? success(_value) : error(_error);

        public void Match(Action<TValue> success, Action<TError> error)
        {
            if (_isSuccess)
            {
                success(_value);
            }
            else
            {
                error(_error);
            }
        }

        public void MatchSuccess(Action<TValue> success)
        {
            if (_isSuccess)
            {
                success(_value);
            }
        }

        /// <summary>Runs the next step on the value; an error passes through unchanged.</summary>
        public Result<TResult, TError> MatchSuccess<TResult>(Func<TValue, Result<TResult, TError>> success) =>
            _isSuccess ? success(_value) : Result<TResult, TError>.Error(_error);

        /// <summary>Runs the next asynchronous step on the value; an error passes through unchanged.</summary>
        public Task<Result<TResult, TError>> MatchSuccess<TResult>(Func<TValue, Task<Result<TResult, TError>>> success) =>
            _isSuccess ? success(_value) : Task.FromResult(Result<TResult, TError>.Error(_error));

        public void MatchError(Action<TError> error)
        {
            if (!_isSuccess)
            {
                error(_error);
            }
        }

        /// <summary>Lets the error be turned into another result; a success passes through unchanged.</summary>
        public Result<TValue, TError> MatchError(Func<TError, Result<TValue, TError>> error) => _isSuccess ? this : error(_error);

        public TValue ValueOrThrow(Func<TError, Exception> exceptionFactory) => _isSuccess ? _value : throw exceptionFactory(_error);

        /// <summary>Throws the exception made from the error; does nothing on success.</summary>
        public void ThrowOnError(Func<TError, Exception> exceptionFactory)
        {
            if (!_isSuccess)
            {
                throw exceptionFactory(_error);
            }
        }

        /// <summary>The success value, or none for an error.</summary>
        public Maybe<TValue> ToMaybe() => _isSuccess ? _value : Maybe<TValue>.None;

        public override string ToString() => _isSuccess ? $"Success({_value})" : $"Error({_error})";
    }
}
