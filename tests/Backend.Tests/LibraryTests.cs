/*
 * Checks small library types on their own, with no host. Two service exception types are passed
 * through the examples' RoundTrip helper and must come back with the same type, message and inner
 * exception. A status event argument must keep its text. An extended-info value must be split into
 * child values, both when it is set as a property and when it is passed to the constructor.
 */
using System;
using QuaneRen.MP2003.CashDesk.Discount.DiscParser.ConditionNode;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.ProcessingCashDesk.OnlineServices;
using QuaneRen.MP2003.ProcessingCashDesk.Services;
using Xunit;

namespace Backend.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void ServiceExceptionCarriesMessageAndInnerAcrossSerialization()
		{
			var back = Examples.LibraryExamples.RoundTrip(new MPServiceException("service", new TimeoutException("late")));
			var exception = Assert.IsType<MPServiceException>(back);
			Assert.Equal("service", exception.Message);
			Assert.IsType<TimeoutException>(exception.InnerException);
		}

		[Fact]
		public void OnlineServiceExceptionSurvivesSerializationAndIsAnMPException()
		{
			var back = Examples.LibraryExamples.RoundTrip(new MPOnlineServiceException("online", new TimeoutException("late")));
			MPException exception = Assert.IsType<MPOnlineServiceException>(back);
			Assert.Equal("online", exception.Message);
			Assert.Equal("late", exception.InnerException.Message);
		}

		[Fact]
		public void StatusEventArgsKeepsItsMessage()
		{
			Assert.Equal("started", new ServiceStatusEventArgs("started").Message);
		}

		[Fact]
		public void ExtInfoValueSplitsOnSeparatorsAndTrimsOnlyTheOuterSpaces()
		{
			var info = new LoyExtInfo("x") { Value = " a::b : c " };
			// With " a::b : c " only the outer spaces are trimmed, giving "a::b : c". Splitting on
			// ':' with the empty piece between the two colons dropped leaves "a", "b " and " c",
			// so spaces next to a separator stay.
			Assert.Equal(new[] { "a", "b ", " c" }, info.ChildValues);
		}

		[Fact]
		public void ExtInfoValueOfSeparatorsAndSpacesGivesNoChildValues()
		{
			// After the outer trim only "::" remains, and all its pieces are empty, so no child
			// value is expected.
			var info = new LoyExtInfo("x") { Value = "  ::  " };
			Assert.Empty(info.ChildValues);
		}

		[Fact]
		public void ExtInfoValueGivenToTheConstructorIsSplitAtOnce()
		{
			var info = new LoyExtInfo("a:b");
			Assert.Equal("a:b", info.Value);
			Assert.Equal(new[] { "a", "b" }, info.ChildValues);
		}
	}
}
