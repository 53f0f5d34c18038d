/*
 * Builds and caches the screen layout for a two-panel player. The layout has a "dynamic" panel and
 * a "data" panel, and most elements get a fullscreen variant as well. init derives every Rect and
 * Vector2 from the screen size, a few param values and the display type, and it must run before
 * the other methods, which read fields it sets (screen, _dynRect, _legendSwitchRect,
 * legendExtendSize, dynButtonMiddleHDRect). buildVideoRect lays out a grid of video thumbnails
 * twice, once in the dynamic panel and once across the whole screen. It then re-registers the two
 * lists as fullscreen requests in _listFullscreenRq under the view's identifier.
 * setIsComponentFullscreen keeps a duplicate-free list of components that are currently
 * fullscreen.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Represents the model for the Display data. Contains all the configuration variable computed as a Rect or Vector2.
 * This should be set once when the player instance is created and considered as a *cache*
 **/
public partial class MyModel
{
public partial class Display
{
    /*
     * Init the variable containing all the Rect used by the player
     **/
    public void init( MyModel.Param.Display param, global::M3DP.Type displayType )
    {
        // Stores the screen size once; resizeLegendRect, buildVideoRect and the alert layout below
        // read it back, so it must be set before they run. Every layout starts at origin (0, 0).
        this.screen      = new Vector2(param.screenWidth, param.screenHeight);
        float screenX    = 0;
        float screenY    = 0;

        fullscreenRect = new Rect(screenX, screenY, this.screen.x, this.screen.y);

        float dynWidth = 0;
        float dynHeight = 0;
        float dynBottomHeight = 0;
        float dataWidth = 0;
        float dataHeight = 0;
        float dataTopHeight = 0;

        // padding is only set inside the first display-type branch and is read later by
        // _pieMenuRect2. x, y, width, height, left and ratio are scratch values that are
        // reassigned for each element, so their meaning changes from section to section; x and
        // left sometimes hold vertical positions or heights.
        float padding = 0;
        float x = 0;
        float y = 0;
        float width = 0;
        float height = 0;
        float left = 0;
        float ratio = 0;

        // The template-01 type gives the dynamic panel 0.533 of the screen height as its width,
        // and the data panel takes the rest. For example, at 1024x768, dynWidth = 409.3 and
        // dataWidth = 614.7. The other branch swaps these two widths.
        if (displayType == global::M3DP.Type.ZallanexTemplate01)
        {
            //dynamic
            dynWidth       = param.screenHeight * 0.533f;
            dynBottomHeight  = param.screenHeight / 10;
            dynHeight = param.screenHeight;

            //data
            dataWidth     = param.screenWidth - param.screenHeight * 0.533f;
            dataTopHeight = param.screenHeight / 10;
            dataHeight = param.screenHeight;

            // screenScale is 10 at a height of 768, so padding = 4 * 10 = 40 there, and it scales
            // linearly with height.
            float screenScale = param.screenHeight / 768.0f * 10.0f;
            padding = 4.0f * screenScale;

            // dataModeRatio is the fraction of the screen width taken by the data panel. The two
            // camera rects split the 0..1 width at 1 - ratio. For example, with 614.7 / 1024 ≈
            // 0.6, the first rect covers 0..0.4 and the second covers 0.4..1. Here both rects span
            // the band from 0.11 to 0.91 of the height.
            float dataModeRatio = dataWidth / param.screenWidth;

            this._cameraRect = new Rect( 0, 0.11f, 1.0f-dataModeRatio, 0.8f );
            this._camera2Rect = new Rect( 1.0f-dataModeRatio, 0.11f, dataModeRatio, 0.8f );
        }
        else
        {
            //dynamic
            dynWidth       = param.screenWidth - param.screenHeight * 0.533f;
            dynBottomHeight = param.screenHeight / 10;
            dynHeight = param.screenHeight;

            //data
            dataWidth     = param.screenHeight * 0.533f;
            dataTopHeight = param.screenHeight / 10;
            dataHeight = param.screenHeight;

            float screenScale = param.screenHeight / 768.0f * 10.0f;
            padding = 4.0f * screenScale;

            float dataModeRatio = dataWidth / param.screenWidth;

            // In this branch, both camera rects use the full 0..1 height.
            this._cameraRect = new Rect( 0, 0, 1.0f-dataModeRatio, 1 );
            this._camera2Rect = new Rect( 1.0f-dataModeRatio, 0, dataModeRatio, 1 );
        }


        // Places every panel element for the chosen display type. In the template-01 branch, the
        // data rects span the full screen width, and the dynamic rect sits between a top strip and
        // a bottom strip, each one tenth of the height. For example, at 768 high the dynamic rect
        // has y = 76.8 and height = 768 - 153.6 = 614.4.
        if (displayType == global::M3DP.Type.ZallanexTemplate01)
        {
            // for template01
            //dynamic
            _dynRect             = new Rect(0, dataTopHeight, dynWidth, dataHeight - 2*dataTopHeight);
            // The y of the dynamic bottom rect equals the full dynHeight (the screen height). Its
            // height, one tenth of the screen, is what _dataMiddleRect subtracts below.
            _dynBottomRect       = new Rect(0, dynHeight, dynWidth, dynBottomHeight);
            _dynBottomFullscreenRect = new Rect(0, dynHeight, param.screenWidth, dynBottomHeight);
            // Rect is a struct, so the area rect is an independent copy with the same values.
            _dynBottomAreaRect   = new Rect(_dynBottomRect);


            // Uses the full width but only the height of _dynRect (614.4 at 768), not the screen
            // height.
            _dynFullScreenRect   = new Rect(0, 0, param.screenWidth, _dynRect.height);

            //data
            _dataRect            = new Rect(0, 0, param.screenWidth, dataHeight);
            _dataTopRect         = new Rect(0, 0, param.screenWidth, dataTopHeight);
            _dataTopFullscreenRect = new Rect(0, 0, param.screenWidth, dataTopHeight);
            _dataTopAreaRect     = new Rect(0, 0, _dataTopRect.width, _dataTopRect.height);

            // The bottom strip is 10% taller than dynBottomHeight: 76.8 becomes 84.48.
            float dataBottomHeightWithPadding = dynBottomHeight + dynBottomHeight*0.1f;
            // This rect starts one unit higher and is one unit taller than its fullscreen twin. At
            // 768 high, that gives y = 682.52 and height = 85.48, against 683.52 and 84.48.
            _dataBottomRect      = new Rect(0, _dataRect.height - dataBottomHeightWithPadding - 1, param.screenWidth, dataBottomHeightWithPadding + 1);
            _dataBottomFullscreenRect = new Rect(0, _dataRect.height - dataBottomHeightWithPadding, param.screenWidth, dataBottomHeightWithPadding);
            _dataBottomAreaRect  = new Rect(0, _dataBottomRect.y, _dataBottomRect.width, _dataBottomRect.height);

            // The middle rect fills the data column between the top strip and the bottom strip.
            // Its height is 768 - (76.8 + 76.8) = 614.4.
            _dataMiddleRect      = new Rect(dynWidth, _dataTopRect.height, dataWidth, _dataRect.height - (_dataTopRect.height + _dynBottomRect.height));
            _dataMiddleFullscreenRect = new Rect(0, _dataTopRect.height, param.screenWidth, _dataMiddleRect.height);
            _dataMiddleAreaRect  = new Rect(0, _dataMiddleRect.y, dataWidth, _dataMiddleRect.height);

            // A 16:9 box as wide as the data panel; 614.7 wide gives 345.8 high.
            _dataImageAreaRect   = new Rect(0, 0, dataWidth, dataWidth / 16 * 9);

            // The preview strip is half the top-strip height (38.4 at 768). It is anchored to the
            // bottom of the middle rect and lifted by a further 10% of the top-strip height. The
            // preview rect and the full preview rect get identical values in this branch.
            float previewHeight  = dataTopHeight / 2;
            _dataTitlePreviewRect = new Rect(_dataMiddleRect.x+1, _dataMiddleRect.y + _dataMiddleRect.height - (previewHeight + dataTopHeight*0.1f), _dataMiddleRect.width, previewHeight);
            _dataTitlePreviewFullRect = new Rect(_dataMiddleRect.x+1, _dataMiddleRect.y + _dataMiddleRect.height - (previewHeight + dataTopHeight*0.1f), _dataMiddleRect.width, previewHeight);

            width                = dynWidth;
            // The dynamic top rect shares the middle rect's vertical span and has the dynamic
            // panel's width.
            _dynTopRect          = new Rect(0, _dataMiddleRect.y, _dynRect.width, _dataMiddleRect.height);
            x                    = param.screenWidth / 2 - _dynTopRect.width/2;
            _dynTopFullscreenRect = new Rect(0, _dataMiddleRect.y, param.screenWidth, _dataMiddleRect.height);

            // The nav bar starts at 2/5 of the screen width and is half the bottom width wide. It
            // sits directly under _dynTopRect, at y = 76.8 + 614.4 = 691.2 at 768.
            x = 2 * (param.screenWidth / 5);

            navRect = new Rect( x, _dynTopRect.y + _dynTopRect.height, _dataBottomRect.width * 0.5f, dataTopHeight);
            // The switcher keeps a fixed width/height ratio. For example, 0.9 * 85.48 = 76.93 high
            // gives 60.17 wide.
            height               = _dataBottomAreaRect.height * 0.9f;
            ratio                = 0.78205127f;
            width                = height * ratio;
            
            switcherSize         = new Vector2(width, height); 
        }
        else
        {
            // In the other branch, the dynamic panel fills the left side at full height and every
            // data rect is offset by dynWidth into the right column.
            _dynRect             = new Rect(0, 0, dynWidth, param.screenHeight);
            _dynBottomRect       = new Rect(0, dynHeight, dynWidth, dynBottomHeight);
            _dynBottomFullscreenRect = new Rect(0, dynHeight, param.screenWidth, dynBottomHeight);
            _dynBottomAreaRect   = new Rect(_dynBottomRect);
            
            _dynFullScreenRect   = new Rect(0, 0, param.screenWidth, param.screenHeight);
            
            //data
            _dataRect            = new Rect(dynWidth, 0, dataWidth, dataHeight);
            _dataTopRect         = new Rect(dynWidth, 0, dataWidth, dataTopHeight);
            _dataTopFullscreenRect = new Rect(0, 0, param.screenWidth, dataTopHeight);
            _dataTopAreaRect     = new Rect(0, 0, _dataTopRect.width, _dataTopRect.height);
            
            float dataBottomHeightWithPadding = dynBottomHeight + dynBottomHeight*0.1f;
            // Unlike the template-01 branch, this bottom rect has no extra unit and stays inside
            // the data column.
            _dataBottomRect      = new Rect(dynWidth, _dataRect.height - dataBottomHeightWithPadding, dataWidth, dataBottomHeightWithPadding);
            _dataBottomFullscreenRect = new Rect(0, _dataRect.height - dataBottomHeightWithPadding, param.screenWidth, dataBottomHeightWithPadding);
            _dataBottomAreaRect  = new Rect(0, _dataBottomRect.y, _dataBottomRect.width, _dataBottomRect.height);
            
            // The subtraction uses the unpadded _dynBottomRect height, so the middle rect slightly
            // overlaps the padded bottom rect.
            _dataMiddleRect      = new Rect(dynWidth, _dataTopRect.height, _dataRect.width, _dataRect.height - (_dataTopRect.height + _dynBottomRect.height));
            _dataMiddleFullscreenRect = new Rect(0, _dataTopRect.height, param.screenWidth, _dataMiddleRect.height);
            _dataMiddleAreaRect  = new Rect(0, _dataMiddleRect.y, _dataMiddleRect.width, _dataMiddleRect.height);
            
            // A 16:9 box as wide as the data column; 409.3 wide gives 230.2 high.
            _dataImageAreaRect   = new Rect(0, 0, _dataRect.width, _dataRect.width / 16 * 9);

            // The preview strip sits directly above the bottom rect and is just as tall. The full
            // variant starts at x = 0 but keeps the data-column width.
            _dataTitlePreviewRect = new Rect(_dataBottomRect.x, _dataBottomRect.y - dataBottomHeightWithPadding, _dataBottomRect.width, dataBottomHeightWithPadding);
            _dataTitlePreviewFullRect = new Rect(_dataBottomFullscreenRect.x, _dataBottomFullscreenRect.y - dataBottomHeightWithPadding, _dataBottomRect.width, dataBottomHeightWithPadding);

            
            // _dynTopRect is 0.8 * height wide (614.4 at 768), centered in the dynamic panel, and
            // runs the full panel height. At 614.7 wide, x is about 0.15. The fullscreen copy is
            // centered on the screen instead: 512 - 307.2 = 204.8.
            height               = _dynRect.height * 0.8f;
            x                    = _dynRect.width/2 - height/2;
            _dynTopRect          = new Rect(x, 0, height, _dynRect.height);
            x                    = param.screenWidth / 2 - height/2;
            _dynTopFullscreenRect = new Rect(x, 0, height, _dynTopRect.height);

            // The nav bar overlaps the start of the bottom rect and takes the top-strip height.
            navRect              = new Rect(_dataBottomRect.x, _dataBottomRect.y, _dataBottomRect.width, dataTopHeight);
            height               = _dataBottomAreaRect.height * 0.9f;
            // The switcher width is a seventh of the bottom width, floored: 409.3 / 7 = 58.47
            // becomes 58.
            width                = Mathf.Floor(_dataBottomAreaRect.width / 7f);
            switcherSize         = new Vector2(width, height); 
        }
        
        // Copies _dynRect once it has its final values for this display type.
        this.dynConstRect    = new Rect( this._dynRect.x, this._dynRect.y, this._dynRect.width, this._dynRect.height );
        
        //icon mode - hotspot
        float hotspotSwitchSide = _dataBottomRect.height / 3;
        // The hotspot switch is a square whose side is a third of the bottom rect height.
        hotspotSwitchSize    = new Vector2( hotspotSwitchSide, hotspotSwitchSide );

        _fullScreenRect      = new Rect(0, 0, param.screenWidth, param.screenHeight );
        // The fullscreen button size is 1/18 of the width by 1/24 of the height, 56.9 x 32 at
        // 1024x768. Its x component later sizes the square pie-menu and legend buttons.
        _fullScreenButtonSize = new Vector2( param.screenWidth / 18, param.screenHeight / 24 );


        //Vertical separator size and position
        float verticalSeparatorWidth  = switcherSize.x / 2;
        // The separator is half a switcher wide and centered on the left edge of _dataMiddleRect.
        // It runs from under the top strip down to the top of the bottom rect.
        x = _dataMiddleRect.x - verticalSeparatorWidth / 2;
        y = _dataTopRect.height;
        height = (param.screenHeight - y) - _dataBottomRect.height;
        verticalSeparatorRect = new Rect(x, y, verticalSeparatorWidth, height);

        //cover constant
        float coverItemMargin = 9;

        
        // The cover strip takes the bottom 12% of the screen (92.16 at 768). Each item shares the
        // width left after per-item padding, minus 1. For example, with 5 items per line and
        // padding 5: (1024 - 50) / 5 - 1 = 193.8 wide, and 92.16 - 2 * (5 + 9) = 64.16 high.
        float heightMax      = param.screenHeight * 0.12f;
        width                = (param.screenWidth - param.coverItemPerLine * (2*param.coverItemPadding)) / param.coverItemPerLine - 1;

        height               = heightMax - 2*(param.coverItemPadding + coverItemMargin);

        float bottom         = param.screenHeight - heightMax;
        _coverItemSize       = new Vector2(width, height);
        // The cover rect is inset by two item widths on each side, which gives x = 387.6 and width
        // = 248.8 in the example.
        x                    = 2 * _coverItemSize.x;
        coverFullRect        = new Rect(0, bottom, param.screenWidth, heightMax);    
        _coverRect           = new Rect(x, bottom, param.screenWidth - 2 * x, heightMax );
        // Covers everything above the cover strip and extends 3 units above the top edge.
        _coverTopRect        = new Rect(0, -3, param.screenWidth, param.screenHeight - _coverRect.height + 3 );
        // A square, as tall as the cover strip, at its right end.
        _coverStartRect      = new Rect(param.screenWidth - _coverRect.height, _coverRect.y, _coverRect.height, _coverRect.height );




        //dynamic main area video
        x                    = 0;
        // A 16:9 box at full dynamic width, vertically centered within the dynamic panel's own
        // height. The panel's y offset is not added. For example, 614.7 wide gives 345.8 high and
        // a top of (768 - 345.8) / 2 = 211.1.
        float h              = _dynRect.height;
        width                = _dynRect.width;
        float hdHeight       = width / 16 * 9;
        float hdTop          = (h - hdHeight)/2; 

        _dynMiddleHDRect     = new Rect(x, hdTop, width, hdHeight );
        _dynMiddleHDAreaRect = new Rect(x, hdTop, width, hdHeight );
        // Because x is 0 here, the fullscreen box spans the whole width: 1024 gives 576 high,
        // centered at y = 96.
        Vector2 fs           = new Vector2(param.screenWidth - 2 * x, (param.screenWidth - 2 * x) / 16 * 9);
        _dynMiddleHDFullscreenRect = new Rect(x, param.screenHeight / 2 - fs.y / 2, fs.x, fs.y);


        // Places the extend buttons, the loading indicator, the alert and the search tool per
        // display type.
        if (displayType == global::M3DP.Type.ZallanexTemplate01)
        {
            // for template 01
            //dynamic extend
            left                 = 65.0f * (param.screenWidth / 2048.0f);
            // In the template-01 branch, the square extend button has a side of 65 * width / 2048
            // (32.5 at 1024). Here x holds the vertical position 384 - 48.75 = 335.25. y is 0, so
            // the "+ y" terms shift nothing. The button straddles the dynamic panel's right edge.
            width                = left;
            y                    = 0;
            x                    = param.screenHeight / 2 - (width / 2 + width);
            screenX              = _dynRect.width - left / 2 + y;
            dynExtendButtonRect = new Rect(screenX, x, left, width);


            
            screenX              = param.screenWidth - (left + y);
            dynExtendButtonFullscreenRect = new Rect(screenX, x, left, width);

            // The data extend button uses the same x as the dynamic one, which is dynWidth - left
            // / 2. Its top is 384 + 16.25 = 400.25, which leaves one button height of gap below
            // the dynamic button, whose bottom is at 367.75.
            float top            = param.screenHeight / 2 + width / 2;
            screenX              = _dynRect.width + left / 2- (left + y);

            dataExtendButtonRect = new Rect(screenX, top, left, width);
            screenX              = y;
            dataExtendButtonFullscreenRect = new Rect(screenX, top, left, width);


            // for template01
            float sizeLoading      = 150.0f * (param.screenHeight / 2048.0f);
            // The loading square is 150 * height / 2048 (56.25 at 768). It is placed three
            // switcher widths into the nav bar and vertically centered in it. _loadingRect ends up
            // equal to the fullscreen rect.
            width                = sizeLoading;

            x                    = navRect.x + 3*switcherSize.x;
            top                        = navRect.y + (navRect.height-sizeLoading)/2;
            _loadingRect         = new Rect(x, top, width, sizeLoading);
            loadingFullscreenRect= new Rect(x, top, width, sizeLoading);
            _loadingRect         = loadingFullscreenRect;

            //alert
            width                = screen.x/3;
            // The alert is a third of the width by a quarter of the height, set in from the
            // bottom-right corner by 20% of its size. At 1024x768 it is 341.3 x 192 at (614.4,
            // 537.6). The fullscreen alert is centered.
            height               = screen.y/4;
            float alertX         = screen.x - width*1.2f;
            float alertY         = screen.y - height*1.2f;

            _alertRect           = new Rect(alertX, alertY, width, height);
            // The search tool sits left of the non-fullscreen alert, with a gap of 5% of the alert
            // width.
            _alertFullscreenRect = new Rect(screen.x/2 - width/2, screen.y/2 - height/2, width, height);

            // searcher tool
            searchToolRect       = new Rect(_alertRect.x - width*1.05f, _alertRect.y, width, height);
        }
        else
        {
            //dynamic extend
            left                 = 60.0f * (param.screenWidth / 2048.0f);
            // In the other branch, the square extend button has a side of 60 * width / 2048 (30 at
            // 1024) and is vertically centered at 384 - 15 = 369. All four extend rects share that
            // height. The dynamic button sits just outside the panel's right edge, and the data
            // button sits just inside it.
            width                = left;
            y                    = 0;
            x                    = param.screenHeight / 2 - width / 2;
            screenX              = _dynRect.width + y;
            dynExtendButtonRect = new Rect(screenX, x, left, width);


            
            screenX              = param.screenWidth - (left + y);
            dynExtendButtonFullscreenRect = new Rect(screenX, x, left, width);
            
            screenX              = _dynRect.width - (left + y);
            dataExtendButtonRect = new Rect(screenX, x, left, width);
            screenX              = y;
            dataExtendButtonFullscreenRect = new Rect(screenX, x, left, width);



            // The loading box is half the size of the dynamic HD rect. The first rect centers it
            // in the dynamic panel, but it is then replaced by the screen-centered rect.
            x                    = _dynMiddleHDRect.width / 2;
            y                    = _dynMiddleHDRect.height / 2;

            _loadingRect         = new Rect((_dynRect.width - x)/2, (param.screenHeight - y)/2, x, y );
            loadingFullscreenRect= new Rect((param.screenWidth - x)/2, _loadingRect.y, x, y);
            _loadingRect         = loadingFullscreenRect;

            //alert
            width                = dynRect.width/2;
            // The alert is half the panel width by a quarter of its height, centered in the
            // dynamic panel using dynWidth and dynHeight. The fullscreen version centers on
            // _dynFullScreenRect, which is the whole screen in this branch.
            height               = dynRect.height/4;
            float alertX         = dynWidth/2 - width/2;
            float alertY         = dynHeight/2 - height/2;

            _alertRect           = new Rect(alertX, alertY, width, height);
            // The search tool sits above the alert, lifted by 1.3 alert heights.
            _alertFullscreenRect = new Rect(_dynFullScreenRect.width/2 - width/2, dynHeight/2 - height/2, width, height);

            // searcher tool
            searchToolRect = new Rect(_alertRect.x, _alertRect.y - height*1.3f, width, height);
        }


        // Each connection button row is a twelfth of the screen height, and the padding is 5% of
        // that. At 768 the row is 64 and the padding is 3.2, so the height is 64 - 6.4 = 57.6. The
        // width is dataWidth / buttonPerLine - 6.4. For example, with 409.3 and 3 buttons per line
        // the width is 130. The three rects are laid left to right with 2 * padding gaps.
        left               = param.screenHeight / 12;
        float verticalPadding  = left / 100.0f * 5.0f;
        width              = _dataRect.width / param.buttonPerLine - 2 * verticalPadding;
        param.buttonConnectionPadding = verticalPadding;
        param.buttonConnectionWidth = width;
        // The chained assignment stores the height in param and also in left for the rects below.
        left = param.buttonConnectionHeight = left - 2 * param.buttonConnectionPadding;
        _dataConnectionLeftRect        = new Rect(verticalPadding, verticalPadding, width, left);
        _dataConnectionMiddleRect      = new Rect(_dataConnectionLeftRect.x + width + 2*verticalPadding, verticalPadding, width, left);
        _dataConnectionRightRect       = new Rect(_dataConnectionMiddleRect.x + width + 2 * verticalPadding, verticalPadding, width, left);


        // The cover-flow switch spans the dynamic width at the bottom rect's y and is one switcher
        // tall. Its title sits above it, one title-preview height plus half a switcher height
        // higher.
        float coverFlowSwitchOffsetY    = switcherSize.y / 2;

        coverFlowSwitchRect             = new Rect(0, _dataBottomRect.y, dynWidth, switcherSize.y );
        width                           = coverFlowSwitchRect.width;
        height                          = _dataTitlePreviewRect.height;
        float coverFlowTitleOffsetX     = coverFlowSwitchRect.x;
        float coverFlowTitleOffsetY     = coverFlowSwitchRect.y - (height + coverFlowSwitchOffsetY);
        coverFlowSwitchTitleRect        = new Rect(coverFlowTitleOffsetX, coverFlowTitleOffsetY, width, height);
        coverFlowSwitchFullscreenRect   = new Rect(0, _dataBottomRect.y, _dynFullScreenRect.width, switcherSize.y);

        // The horizontal preview is 150 units per 1024 of screen width, in 16:9 (150 x 84.4 at
        // 1024). It is centered over the dynamic width with a gap of half a switcher above the
        // switch. The fullscreen copy is recentered on _dynFullScreenRect with the same y.
        width                           = param.screenWidth/1024.0f * 150;
        height                          = width/16*9;
        float coverFlowPreviewOffsetX   = (dynWidth - width) / 2;
        float coverFlowPreviewOffsetY   = coverFlowSwitchRect.y - (height + coverFlowSwitchOffsetY);
        coverFlowHorizontalPreviewRect  = new Rect(coverFlowPreviewOffsetX, coverFlowPreviewOffsetY, width, height );
        
        coverFlowPreviewOffsetX               = (_dynFullScreenRect.width - width) / 2;
        coverFlowHorizontalPreviewFullscreenRect       = new Rect(coverFlowPreviewOffsetX, coverFlowPreviewOffsetY, width, height );
        
        // The vertical preview is as tall as the horizontal one is wide and takes the dynamic
        // panel's aspect ratio. For example, 150 * 614.7 / 768 gives 120 wide.
        height                                  = width;
        ratio                                   = _dynRect.width / _dynRect.height;
        width                                   = height * ratio;
        coverFlowPreviewOffsetX                 = (dynWidth - width) / 2;
        coverFlowPreviewOffsetY                 = coverFlowSwitchRect.y - (height + coverFlowSwitchOffsetY);
        
        coverFlowVerticalPreviewRect             = new Rect(coverFlowPreviewOffsetX, coverFlowPreviewOffsetY, width, height );
        coverFlowPreviewOffsetX                        = (_dynFullScreenRect.width - width) / 2;
        coverFlowVerticalPreviewFullscreenRect   = new Rect(coverFlowPreviewOffsetX, coverFlowPreviewOffsetY, width, height );


        //dynamic main area video button
        h              = _dynRect.height;
        // The video button area is inset by 1.5 extend-button widths on each side and kept 16:9.
        // For example, with 30-wide buttons: 614.7 - 90 = 524.7 wide and 295.1 high, vertically
        // centered. The fullscreen version uses the same inset across the screen width.
        float xOffSet        = dynExtendButtonRect.width;
        x                    = xOffSet*1.5f;
        width                = _dynRect.width - (x*2);
        hdHeight       = width / 16 * 9;
        hdTop          = (h - hdHeight)/2; 
        dynButtonMiddleHDRect = new Rect(x, hdTop, width, hdHeight );
        fs           = new Vector2(param.screenWidth - (x*2), (param.screenWidth - (x*2)) / 16 * 9);
        dynButtonMiddleHDFullscreenRect = new Rect(x, param.screenHeight / 2 - fs.y / 2, fs.x, fs.y);
        
        //video button
        height               = param.screenWidth / 20;
        // The video controller is a square with side width / 20 (51.2 at 1024). The controller
        // rect is two squares wide, centered in the dynamic panel at 11/12 of the height (704 at
        // 768). The full rect centers on the screen; its height reads the square's width, which is
        // equal.
        _videoControllerSizeRect       = new Rect( 0, 0, height, height );    
        _videoControllerRect           = new Rect( _dynRect.width / 2 - _videoControllerSizeRect.width, param.screenHeight / 12 * 11, _videoControllerSizeRect.width * 2, _videoControllerSizeRect.height );    
        _videoControllerFullRect       = new Rect( _fullScreenRect.width /2 - _videoControllerSizeRect.width, param.screenHeight / 12 * 11, _videoControllerRect.width, _videoControllerSizeRect.width );   


        //pie menu
        float pieMenuSize;
        float pieMenuOffsetY;
        float pieMenuOffsetX;
        float pieMenuItemOffsetY;
        // The pie menu side is 151.5 at 1024 wide. The menu is centered horizontally in the
        // dynamic panel, and its center sits at a quarter of the panel height: 192 - 75.75 =
        // 116.25.
        pieMenuSize                        = param.screenWidth / 1024.0f * 202.0f * 0.75f;
        pieMenuOffsetY                     = dynRect.height / 4 - pieMenuSize / 2;
        pieMenuOffsetX                     = dynRect.width / 2 - pieMenuSize / 2;
        float pieMenuFullOffsetX              = param.screenWidth / 2 - pieMenuSize / 2;
        _pieMenuRect                       = new Rect(pieMenuOffsetX, pieMenuOffsetY, pieMenuSize, pieMenuSize );
        _pieMenuCenter                     = new Vector2(_pieMenuRect.x + _pieMenuRect.width / 2, _pieMenuRect.y + _pieMenuRect.height / 2);
        _pieMenuItemSize.x                 = _pieMenuRect.width;
        _pieMenuItemSize.y                 = _pieMenuRect.height / 4;

        // The items start below the pie, at its bottom plus half an item width plus half an item
        // height. At 1024 that is 116.25 + 151.5 + 75.75 + 18.9 = 362.4.
        pieMenuItemOffsetY                 = _pieMenuRect.y + _pieMenuRect.height + _pieMenuItemSize.x / 2 + _pieMenuItemSize.y / 2;

        // The item rect is 1.5 pie widths wide (227.25), centered in the dynamic panel, and runs
        // down to the panel's bottom. The large variant doubles the width and shifts left by half,
        // so it stays centered.
        float pieMenuItemOffsetX              = dynRect.width / 2 - 3 * (2 * _pieMenuRect.width / 4) / 2;
        _pieMenuItemRect                   = new Rect(pieMenuItemOffsetX, pieMenuItemOffsetY, 3 * (2 * _pieMenuRect.width / 4), dynRect.height - pieMenuItemOffsetY);
        _pieMenuItemLargeRect              = new Rect(_pieMenuItemRect.x - _pieMenuItemRect.width / 2, _pieMenuItemRect.y, 2 * _pieMenuItemRect.width , _pieMenuItemRect.height);

        // The fullscreen pie menu keeps the same size and y but is centered on the screen. Its
        // item widths and heights come from the non-fullscreen rects.
        _pieMenuFullscreenRect                  = new Rect(pieMenuFullOffsetX, pieMenuOffsetY, pieMenuSize, pieMenuSize );
        pieMenuItemOffsetY                 = _pieMenuFullscreenRect.y + _pieMenuFullscreenRect.height + _pieMenuItemSize.x / 2 + _pieMenuItemSize.y / 2;
        pieMenuItemOffsetX                 = param.screenWidth / 2 - 3 * (2 * _pieMenuFullscreenRect.width / 4) / 2;
        _pieMenuItemFullscreenRect             = new Rect(pieMenuItemOffsetX, pieMenuItemOffsetY, 3 * (2 * _pieMenuRect.width / 4), dynRect.height - pieMenuItemOffsetY);
        _pieMenuItemFullscreenLargeRect        = new Rect(_pieMenuItemFullscreenRect.x - _pieMenuItemRect.width / 2, _pieMenuItemFullscreenRect.y, 2 * _pieMenuItemRect.width , _pieMenuItemRect.height);


        // A square button sized by the fullscreen button width.
        _pieMenuButtonRect             = new Rect(0, 0, _fullScreenButtonSize.x, _fullScreenButtonSize.x);

        // _pieMenuRect2 is a button-sized rect placed one button width plus padding to the right
        // of the pie menu's left edge.
        _pieMenuWidgetSize                 = new Vector2( _pieMenuItemRect.width, _pieMenuRect.height / 5 );
        _pieMenuRect2                      = new Rect( pieMenuOffsetX + _pieMenuButtonRect.width + padding, pieMenuOffsetY, _pieMenuButtonRect.width, _pieMenuButtonRect.height );
        
        //Legend
        height              = this._dynRect.height / 100;
        // The legend extend bar is 30% of the screen width by 1% of the dynamic height.
        legendExtendSize    = new Vector2( param.screenWidth * 0.3f, height );

        float legendAreaWidth      = param.screenWidth * 0.3f;
        // The legend area is 2/3 of the dynamic height, plus two extend-bar heights, plus 10.
        float legendAreaHeight     = 2 * (dynHeight / 3.0f) + legendExtendSize.y * 2 + 10 ;//dynamic contraint

        
        float legendFullRectX      = 0;
        float legendFullRectY      = 0;
        _legendFullRect            = new Rect(legendFullRectX, legendFullRectY, legendAreaWidth, legendAreaHeight);
        _legendButtonFullRect      = new Rect(legendFullRectX + legendAreaWidth, legendFullRectY, _fullScreenButtonSize.x, _fullScreenButtonSize.x);
        _legendButtonRect          = new Rect(legendFullRectX, legendFullRectY, _fullScreenButtonSize.x, _fullScreenButtonSize.x);
      
        float defaultContainerHeight    = _legendFullRect.height;
        float defaultContainerWidth     = _legendFullRect.width;
        // The legend switches are square, each 1/17 of the legend area height.
        float switchSize                = defaultContainerHeight/17;

        _legendSwitchRect          = new Rect( 0, 0, switchSize, switchSize );
        _legendItemRect            = new Rect( 0, 0,  defaultContainerWidth - _legendSwitchRect.width, switchSize );
        // The label width is the area width minus 8 and three switch widths.
        _legendLabelSize           = defaultContainerWidth - 8 - 3*_legendSwitchRect.width;

        // The height is seven switch heights, plus 18 and 2 * 8 scaled by screen.x / 1024, plus
        // two extend-bar heights. resizeLegendRect uses the same formula with maxItemCount + 1
        // switch heights. The rect is 1 wide.
        float legendRectHeight      = (( 7.0f*_legendSwitchRect.height ) + (18)*(screen.x/1024.0f) + legendExtendSize.y*2 + (8)*2 * (screen.x/1024.0f));
        
        _legendRect                = new Rect(legendFullRectX, legendFullRectY, 1f, legendRectHeight);

        //animation controller
        float animationControllerOffsetY = param.screenHeight / 40;
        // The animation controller is a square twice the video controller height (102.4 at 1024).
        // It sits below the legend area, with a gap of height / 40.
        width               = 2 * _videoControllerRect.height;
        height              = width;
        _animationControllerRect   = new Rect(_legendFullRect.x, _legendFullRect.y + _legendFullRect.height + animationControllerOffsetY, width, height);


        //popup window
        float popupWidth         = _dynRect.width/2;
        // All popup blocks are half the dynamic width. The line block is 0.178 of that width tall
        // and the rect block 0.5625.
        float rectBlockRatio     = 0.56250f;
        float lineBlockRatio     = 0.178f;

        _popupWindowSize         = new Vector2(popupWidth, 0); //height initialized at 0 for the animation
        _popupWindowLineBlockSize= new Vector2(popupWidth, popupWidth * lineBlockRatio);
        _popupWindowRectBlockSize= new Vector2(popupWidth, popupWidth * rectBlockRatio);
        // The decal offsets the popup right by a quarter of its width and up by a third of it,
        // since negative y moves up.
        _popupWindowDecal        = new Vector2(_popupWindowSize.x / 4, - (_popupWindowSize.x / 3));
        
        
        //trigger button [minimize, maximize]
        left                 = _pieMenuButtonRect.width*2.5f;
        // The trigger button is 2.5 pie buttons wide and 0.75 of one tall. It is centered
        // horizontally, and its top is half its own height below the top edge.
        width                = _pieMenuButtonRect.width*0.75f;
        x                    = _dynRect.width/2 - left/2;
        y                    = width/2;
        _triggerButtonRect           = new Rect( x, y, left, width );
        x                    = param.screenWidth/2 - left/2;
        _triggerFullscreenButtonRect  = new Rect( x, y, left, width );

        // The QCM display is as wide as the bottom rect and 2/3 as tall, placed directly above it.
        // The progress items are 1/12 of its width by half its height.
        width                 = _dataBottomRect.width;
        height                = 2 * (_dataBottomRect.height / 3);
        _qcmDisplayRect              = new Rect( _dataRect.x, _dataBottomRect.y - height, width, height );
        _qcmDisplayFullscreenRect    = new Rect( param.screenWidth / 2 - width/2, _qcmDisplayRect.y, width, height );
        _qcmProgressItemSize         = new Vector2(width / 12, height / 2);


        //autoxzoom
        width = param.screenWidth / 10;
        // The X-rotation control is a horizontal bar, width / 10 by height / 16, centered 1.5 bar
        // heights above the bottom. The Y control uses the same dimensions turned upright, so its
        // vertical centering subtracts width / 2.
        left = param.screenHeight / 16;
        
        float autoZoomY = param.screenHeight - 1.5f*left;
        float autoZoomX = dynRect.width / 2 - width / 2;
        _autoXRotationRect = new Rect(autoZoomX, autoZoomY, width, left);
        
        autoZoomX = dynRect.width - 1.5f*left;
        autoZoomY = dynRect.height / 2 - width / 2;
        _autoYRotationRect = new Rect(autoZoomX, autoZoomY, left, width);

        autoZoomX = param.screenWidth / 2 - width / 2;
        autoZoomY = param.screenHeight - 1.5f*left;
        _autoXRotationFullRect = new Rect(autoZoomX, autoZoomY, width, left );
        // Keeps the Y rect's size and y, moved to 1.5 of its width from the screen's right edge.
        _autoYRotationFullRect = new Rect(param.screenWidth - 1.5f*_autoYRotationRect.width, _autoYRotationRect.y, _autoYRotationRect.width, _autoYRotationRect.height );
        
        // The POV buttons are squares 0.75 of a pie button's side.
        width = _pieMenuButtonRect.width*0.75f;
        left = _pieMenuButtonRect.width*0.75f;
        povButtonSize           = new Vector2(width, left);
        // The reset button sits 1.5 button sizes in from the dynamic panel's bottom-right corner.
        // The first POV list button stacks 1.5 heights above it.
        _povResetButtonRect            = new Rect( _dynRect.width - width*1.5f, _dynRect.height - left*1.5f, width, left );
        
       
        
        
        _povResetFullscreenButtonRect       = new Rect( param.screenWidth - width*1.5f, param.screenHeight - left*1.5f, width, left );
        povListFirstButtonRect           = new Rect( _povResetButtonRect.x, _povResetButtonRect.y - left*1.5f, width, left );   
        povListFirstFullscreenButtonRect      = new Rect( _povResetFullscreenButtonRect.x, _povResetFullscreenButtonRect.y - left*1.5f, width, left );   

        // Vertical spacing between POV list buttons is a tenth of a button height.
        povListButtonPadding    = new Vector2(0, left/10);

        // The home button mirrors the reset button at the bottom-left.
        _homeButtonRect       = new Rect( width*1.5f, _dynRect.height - left*1.5f, width, left );   
        
        // The scene switch spans 20% to 80% of the panel width, so it is centered. It is 1/20 of
        // the height tall and starts half its height from the top. The full version applies the
        // same proportions to the whole screen.
        width              = _dynRect.width / 10 * 6;
        left             = _dynRect.height / 20;
        x                    = 2*(_dynRect.width / 10);
        _sceneSwitchButtonRect        = new Rect( x, left/2, width, left );   

        width            = param.screenWidth / 10 * 6;
        left           = param.screenHeight / 20;
        x                  = 2 * (param.screenWidth / 10);
        _sceneSwitchButtonFullRect     = new Rect( x, left/2, width, left );   


        //Hotspot switch
        left = _legendRect.height;
        // The hotspot height matches the legend rect. The width works out to dynExtendButtonRect.x
        // - _legendFullRect.x.
        width = _dynRect.width - (_dynRect.width - dynExtendButtonRect.x)  - _legendFullRect.x;
      
        // hotspotRect starts right of the legend area and is 1 wide.
        hotspotRect = new Rect(legendAreaWidth, _legendRect.y, 1, left);
        hotspotFullscreenRect = new Rect(_legendFullRect.x, _legendFullRect.y, width, left);

        // The switch rows are aligned so that they end at the bottom of hotspotRect. The
        // fullscreen switch shares the same y.
        height = (hotspotRect.y + hotspotRect.height) - hotspotSwitchSize.y;
        hotspotSwitchRect = new Rect(hotspotRect.x, height, width, hotspotSwitchSize.y );
        hotspotSwitchFullscreenRect = new Rect(hotspotFullscreenRect.y, height, width, hotspotSwitchSize.y );


        // logo rect
        width = _dataTopFullscreenRect.width/4;
        // The logo takes the right quarter of the full-width top strip, with _dataTopRect's y and
        // height.
        x = _dataTopFullscreenRect.width - width;
        logoRect = new Rect(x, _dataTopRect.y, width, _dataTopRect.height); 
    }
    
    /// <summary>
    /// Recomputes the legend height for param.maxItemCount, keeping each rect's x, y and width, and
    /// passes the new rects to the view's legend panel. It relies on init having set
    /// _legendSwitchRect, legendExtendSize and screen. For example, maxItemCount = 6 reproduces the
    /// seven-switch height from init.
    /// </summary>
    public void resizeLegendRect( int itemCount, MyModel.Param.Legend param, MyView view )
    {
        int maxItemCount = param.maxItemCount;
      
        
        float defaultContainerHeight    = (maxItemCount+1)*_legendSwitchRect.height;
        float legendRectHeight          = (( defaultContainerHeight ) + (18)*(screen.x/1024.0f) + legendExtendSize.y*2 + (8)*2 * (screen.x/1024.0f));
      
        float legendFullRectX      = _legendFullRect.x;
        float legendFullRectY      = _legendFullRect.y;
        _legendFullRect           = new Rect(legendFullRectX, legendFullRectY, _legendFullRect.width, legendRectHeight);
        
        _legendRect                = new Rect(legendFullRectX, legendFullRectY, _legendRect.width , legendRectHeight);

        // Same position and height as the full rect, but 1 wide; it is passed to setOutRect.
        Rect animationRect          = new Rect(legendFullRectX, legendFullRectY, 1, legendRectHeight);
      
        
        this.setInRect(view.legendPannel, view.legendPannel.Pannel, _legendFullRect);
        this.setOutRect(view.legendPannel,view.legendPannel.Pannel, animationRect);

    }

    /*
     * Compute the 16/9 preview size and its margins so that `column` columns of `itemPerColumn` previews
     * fill the screen between its top and bottom tenth, each preview centered in its cell
     **/
    private void computeVideoMaxSize(Vector2 screenSize, int column, int itemPerColumn, ref Vector2 thumbnailSize, ref Vector2 offsetPosition)
    {
        // For example, with a 614.7 x 768 area, 2 columns and 4 items per column: cells are 307.35
        // x 153.6. The width is min(276.6, 138.24 / 9 * 16 = 245.76) = 245.76, the height is
        // 138.24, and the offsets are (30.8, 7.68).
        float cellWidth = screenSize.x / column;
        float cellHeight = screenSize.y * 0.8f / itemPerColumn;
        float width = Mathf.Min(cellWidth * 0.9f, cellHeight * 0.9f / 9 * 16);

        thumbnailSize = new Vector2(width, width / 16 * 9);
        offsetPosition = new Vector2((cellWidth - thumbnailSize.x) / 2, (cellHeight - thumbnailSize.y) / 2);
    }

    /// <summary>
    /// Appends the thumbnail rects column by column to list and never clears it; the caller does
    /// that. Whenever column and itemPerColumn are positive, at least one rect is added, because
    /// the count check follows the Add.
    /// </summary>
    private void buildVideoRectList(Vector2 screenSize, int itemCount, int column, int itemPerColumn, List<Rect> list)
    {
        int inc = 0;
        Rect rect;
        float left, top, width, height;
        float floorX, floor;


        Vector2 thumbnailSize = new Vector2();
        Vector2 offsetPosition = new Vector2();
        computeVideoMaxSize(screenSize, column, itemPerColumn, ref thumbnailSize, ref offsetPosition);

        floorX = offsetPosition.x;
        floor = offsetPosition.y;

        // The step sizes equal the cell size, because the thumbnail plus both offsets fills a
        // cell.
        width = thumbnailSize.x + 2 * offsetPosition.x;
        height = thumbnailSize.y + 2 * offsetPosition.y;
        left = floorX;
        // buffering all the area
        for (int cur = 0; cur < column; cur++)
        {
            // Each column restarts at the top tenth of the area plus the vertical offset.
            top = floor + screenSize.y*0.1f;
            for (int itemCur = 0; itemCur < itemPerColumn; itemCur++)
            {
                rect = new Rect(left, top, thumbnailSize.x, thumbnailSize.y);
                list.Add(rect);
                inc++;
                top += height;
                // Stops as soon as itemCount rects exist, so the last column may be partly filled.
                if(inc >= itemCount )
                    break;
            }
            left += width;
            // security
            if (inc >= itemCount)
                        break;
        }
    }

    /// <summary>
    /// Rebuilds both thumbnail lists from scratch, then replaces the fullscreen requests for the
    /// view's video list identifier with a 0.5 timer.
    /// </summary>
    public void buildVideoRect(int itemCount, MyView view)
    {
        this._listVideoRect.Clear();
        this._listVideoFullscreenRect.Clear();

        // A single video reuses the inset 16:9 button rects instead of a grid.
        if (itemCount == 1)
        {
            this._listVideoRect.Add(this.dynButtonMiddleHDRect);
            this._listVideoFullscreenRect.Add(this.dynButtonMiddleHDFullscreenRect);
        }
        else
        {
            int column = 1;
            // Finds the smallest column count with room for four per column, which is
            // ceil(itemCount / 4): 5 and 8 give 2, and 9 gives 3.
            for (; column * 4 < itemCount; column++) ;

            // The dynamic grid uses the panel width but the full screen height.
            Vector2 dynamicScreenSize= new Vector2(this._dynRect.width, this.screen.y);
            Vector2 mainScreenSize = this.screen;

            this.buildVideoRectList( dynamicScreenSize, itemCount, column, 4, this._listVideoRect );
            this.buildVideoRectList( mainScreenSize, itemCount, column, 4, this._listVideoFullscreenRect );
        }
        this.updateToggleList(view.dynamicPannel.VideoListRectIdentifier, this._listVideoRect, this._listVideoFullscreenRect, 0.5f);
    }

    /// <summary>
    /// Queues one request for a single component, moving from srcRect to destRect over timer.
    /// </summary>
    public void onToggleFullscreen(IViewComponent component, int id, Rect srcRect, Rect destRect, float timer)
    {
        FullscreenRequest request = new FullscreenRequest(component, id, srcRect, destRect, timer);
        this._listFullscreenRq.Add(request);
    }

    /// <summary>
    /// Queues one request per index of srcListRect, each holding both lists and its index. The
    /// count comes from the source list only.
    /// </summary>
    public void onToggleFullscreen(int identifier, List<Rect> srcListRect, List<Rect> destListRect, float timer)
    {
        int count = srcListRect.Count;  
        FullscreenRequest request;
        for (int i = 0; i < count; i++)
        {
            request = new FullscreenRequest(identifier, i, srcListRect, destListRect, timer);
            this._listFullscreenRq.Add(request);
        }
    }

    public void deleteToggleFullscreen(int identifier)
    {
        List<FullscreenRequest> todeleteList = new List<FullscreenRequest>();
        // Collects the matches first, because removing from a List during foreach throws
        // InvalidOperationException.
        foreach (FullscreenRequest request in this._listFullscreenRq)
        {
            // Removes every queued request whose id equals identifier.
            if (request.id == identifier)
            {
                todeleteList.Add(request);
            }
        }
        foreach (FullscreenRequest request in todeleteList)
        {
            this._listFullscreenRq.Remove(request);
        }
        todeleteList.Clear();
    }

    public void updateToggleList(int identifier, List<Rect> srcListRect, List<Rect> destListRect, float timer)
    {
        // Removal runs first so the requests added next are not deleted straight away.
        this.deleteToggleFullscreen(identifier);
        this.onToggleFullscreen(identifier, srcListRect, destListRect, timer);
    }

    /// <summary>
    /// Keeps _listFullscreenComponent free of duplicates. Adding a component already present, or
    /// removing one that is absent, changes nothing.
    /// </summary>
    public void setIsComponentFullscreen(IViewComponent component, bool value)
    {
        if (value)
        {
            if (!this._listFullscreenComponent.Contains(component))
            {
                this._listFullscreenComponent.Add(component);
            }
        }
        else
        {
            if (this._listFullscreenComponent.Contains(component))
            {
                this._listFullscreenComponent.Remove(component);
            }
        }
    }



    }
}
