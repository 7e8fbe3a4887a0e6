/*
 * Builds the declaration and status-detail models in a new world, using private object and factory
 * classes, and checks what the models declare. The first test checks the table name, the primary
 * and secondary keys, the index expression that links declarations to their status details, and
 * the domain of a status's declaration. The second test creates a declaration and checks three
 * things about its values: they are converted to their enum, rejected when null or too long, and
 * formatted for SQL.
 */
using System;
using Bratania.Services.Declarations.Model.Declaration;
using Bratania.Services.Declarations.Protocol;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The declarations models (011): what a model declares, and the values its objects accept.</summary>
    public class ModelTests
    {
        // The Bizlog classes are missing: plain objects and concrete factories of the models stand in for them.
        private sealed class Declaration : UbiBaseObject
        {
            private Declaration(Factory factory, UbiMainManager mainManager) : base(factory, mainManager) { }
        }

        private sealed class StatusDetail : UbiBaseObject
        {
            private StatusDetail(Factory factory, UbiMainManager mainManager) : base(factory, mainManager) { }
        }

        private sealed class DeclarationFactory : EdiDeclarationModel
        {
            /// <summary>
            /// The model gets the object type and the table name, which the test reads back through
            /// TableName.
            /// </summary>
            public DeclarationFactory(UbiBaseWorld world) : base(world, typeof(Declaration), "EdiDeclaration") { }
        }

        private sealed class StatusDetailFactory : EdiStatusDetailModel
        {
            public StatusDetailFactory(UbiBaseWorld world) : base(world, typeof(StatusDetail), "EdiStatusDetail") { }
        }

        [Fact]
        public void ModelsDeclareKeysAndRelations()
        {
            UbiBaseWorld world = new UbiBaseWorld("Declarations", "1");
            DeclarationFactory declarations = new DeclarationFactory(world);
            StatusDetailFactory statusDetails = new StatusDetailFactory(world);
            Assert.Equal("EdiDeclaration", declarations.TableName);
            // The primary key holds the instance id alone.
            Assert.Equal(new[] { declarations.InstanceIdProperty }, declarations.PrimaryKey.Properties);
            UbiIndex secondaryKey = declarations.GetIndexByName("IdxSecondaryKey");
            Assert.True(secondaryKey.IsUnique);
            Assert.Equal(new[] { declarations.SBMIdProperty }, secondaryKey.Properties);
            Assert.Equal(7, statusDetails.GetIndexByName("IdxSecondaryKey").Properties.Length);
            // StatusDetails gives SBMId to EdiStatusDetail.ByDeclaration and leaves its seven other parts free.
            UbiIndexExpression lookup = (UbiIndexExpression)declarations.StatusDetailsProperty.Expression.SubExpression;
            Assert.Same(statusDetails.ByDeclarationIndex, lookup.Index);
            Assert.Single(lookup.Args);
            // A status finds its one declaration through the declarations' secondary key.
            Assert.Same(declarations, statusDetails.DeclarationProperty.Domain);
        }

        [Fact]
        public void ValuesAreCheckedAgainstTheDomainsAndFlags()
        {
            DeclarationFactory declarations = new DeclarationFactory(new UbiBaseWorld("Declarations", "1"));
            UbiBaseObject declaration = declarations.NewInstance();
            // A new declaration's SBMId starts as the string of the empty Guid.
            Assert.Equal(Guid.Empty.ToString(), declaration.GetPropertyValue(declarations.SBMIdProperty));
            // Setting Type by its name "EdiTva" reads back as the enum member.
            declaration.SetPropertyValue(declarations.TypeProperty, "EdiTva");
            Assert.Equal(EdiDeclarationDeclarationTypeEnum.EdiTva, declaration.GetPropertyValue(declarations.TypeProperty));
            Assert.Throws<UbiException>(() => declaration.SetPropertyValue(declarations.TypeProperty, null));
            // 64 characters are accepted and 65 rejected, so the length limit is 64.
            declaration.SetPropertyValue(declarations.SBMIdProperty, new string('x', 64));
            Assert.Throws<UbiException>(() => declaration.SetPropertyValue(declarations.SBMIdProperty, new string('x', 65)));
            // An enum with EnumSqlType is stored as its number, another one as its name.
            Assert.Equal("4", declarations.NatureProperty.Domain.FormatSqlValue(null, EdiDeclarationNatureEnum.ArretTravail));
            Assert.Equal("'ReceivedBySBM'", declarations.StatusProperty.Domain.FormatSqlValue(null, DeclarationBizlogStatusEnum.ReceivedBySBM));
        }
    }
}
