/*
 * Tests for the dialog and actor JSON parsers and for the TypeSerializer and TypeDeserializer
 * helpers. They cover field mapping, entries read as null, input that is not JSON, duplicate
 * expressions, packing four bytes into one integer, and list serialization under a culture that
 * writes decimal commas.
 */
using System;
using System.Collections.Generic;
using DialogTool.Enum;
using DialogTool.Parser;
using DialogTool.Type;
using JsonIO;
using Json.Parser;
using Xunit;

namespace Tests.Libraries
{
	public class ParserTests
	{
		[Fact]
		public void DialogsAreReadWithLayoutsLinesAndExtrasAndABadOneIsKeptAsNull()
		{
			// The input holds a line with id -1 and a dialog with id -5, both read as null
			// entries, and a dialog with only a name.
			List<Dialog> dialogs = new DialogParser().Parse(@"{""dialogs"":[
				{""id"":1,""file"":""Chapter1"",""HLayout"":2,""VLayout"":1,""name"":""Intro"",""questId"":7,""lines"":[
					{""id"":0,""actorId"":3,""expressionType"":1,""content"":""L0"",""vars"":[""a"",""b""],""rich"":false},
					{""id"":-1},
					{""id"":2,""actorId"":-1,""content"":""L2""}]},
				{""id"":-5},
				{""id"":3,""name"":""only a name""}]}");
			Assert.Equal(3, dialogs.Count);
			Dialog d = dialogs[0];
			Assert.Equal(1u, d.uid);
			Assert.Equal("Chapter1", d.translatedFile);
			// HLayout 2 is read as HALF_RIGHT.
			Assert.Equal(DialogBackgroundHorizontalLayoutType.HALF_RIGHT, d.backgroundLayout.horizontalLayout);
			Assert.Equal("Intro", d.name);
			Assert.Equal(7u, d.questId);
			Assert.Equal(new[] { "a", "b" }, d.lines[0].stringVars);
			// expressionType 1 is read as HAPPY.
			Assert.Equal(FacialExpressionType.HAPPY, d.lines[0].facialExpression);
			Assert.True(d.lines[0].isRichText);
			Assert.Null(d.lines[1]);
			// A line without a "vars" array gets null stringVars, not an empty array.
			Assert.Null(d.lines[2].stringVars);
			// The bad dialog keeps its place in the list as null, so the count stays 3.
			Assert.Null(dialogs[1]);
			Assert.Equal("", dialogs[2].name);
			// Input that is not JSON gives an empty list instead of throwing.
			Assert.Empty(new DialogParser().Parse("not json"));
		}

		[Fact]
		public void ActorsAreReadWithTheirExpressionsAndADuplicateExpressionFailsThemAll()
		{
			List<DialogActor> actors = new DialogActorParser().Parse(@"{""actors"":[{""id"":3,""localizedNameId"":""bob"",
				""expressions"":[{""type"":1,""thumbnail"":""bob_happy""},{""type"":7,""thumbnail"":""odd""}]}]}");
			Assert.Single(actors);
			Assert.Equal("bob_happy", actors[0].GetFacialExpressionByType(FacialExpressionType.HAPPY).thumbnail);
			// An expression type the actor does not have gives null.
			Assert.Null(actors[0].GetFacialExpressionByType(FacialExpressionType.SAD));
			// Two expressions of the same type make the whole parse throw, so no actor is
			// returned.
			Assert.Throws<ArgumentException>(() => new DialogActorParser().Parse(@"{""actors"":[{""id"":1,
				""expressions"":[{""type"":0,""thumbnail"":""x""},{""type"":0,""thumbnail"":""y""}]}]}"));
		}

		[Fact]
		public void FourBytesArePackedInOneNumberAndReadBack()
		{
			// The bytes are packed from high to low: 1×16777216 + 2×65536 + 3×256 + 4 = 16909060.
			Assert.Equal("16909060", TypeSerializer.Serialize4PackInt(1, 2, 3, 4));
			JSON json = new JSON();
			json.serialized = "{\"p\":" + TypeSerializer.Serialize4PackInt(10, 20, 30, 40) + "}";
			int a = 0, b = 0, c = 0, d = 0;
			TypeDeserializer.Deserialize4PackInt(json, "p", ref a, ref b, ref c, ref d);
			Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { a, b, c, d });
			// The two-value overload reads the two lowest bytes, which here are 30 and 40.
			TypeDeserializer.Deserialize4PackInt(json, "p", ref a, ref b);
			Assert.Equal(new[] { 30, 40 }, new[] { a, b });
		}

		[Fact]
		public void ListIsWrittenAsJsonText()
		{
			Assert.Equal("[1,2]", TypeSerializer.SerializeList(new List<int> { 1, 2 }));
			Assert.Equal("[\"a\",true]", TypeSerializer.SerializeList(new List<object> { "a", true }));
		}

		[Fact]
		public void ListTextEscapesStringsWritesNullAndIgnoresTheDeviceCulture()
		{
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
			// fr-FR writes a decimal comma, so the float list must still come out as 1.5.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try
			{
				Assert.Equal("[1.5,2]", TypeSerializer.SerializeList(new List<float> { 1.5f, 2f }));
				string text = TypeSerializer.SerializeList(new List<string> { "the \"fast\" one", "back\\slash", null });
				// Reading the text back with System.Text.Json checks the quote and backslash
				// escapes and the null entry.
				Assert.Equal(new[] { "the \"fast\" one", "back\\slash", null }, System.Text.Json.JsonSerializer.Deserialize<string[]>(text));
			}
			finally
			{
				// The culture is restored even when an assertion fails.
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
